/*
 * Registers JSON converters so that members typed as a Dto interface are read into a concrete Dto
 * class, which Json.NET cannot build from an interface alone. App applies these converters to
 * JsonConvert.DefaultSettings, which the device cache also reads with.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Dto.Interfaces;

namespace WelveRex.Mobile.Fensatro.Converters
{
    public static class MobileDtoConverters
    {
        /// <summary>
        /// Lets the interface-typed members of the Dto objects be read, each as its Dto class.
        /// </summary>
        public static JsonSerializerSettings ConfigureMobileDtoConverters(this JsonSerializerSettings settings)
        {
            // Each line maps one interface to its class; an interface left out of this list would
            // fail to deserialize.
            settings.Converters.Add(new InterfaceConverter<IAdresseDto, AdresseDto>());
            settings.Converters.Add(new InterfaceConverter<IContactDto, ContactDto>());
            settings.Converters.Add(new InterfaceConverter<IMoneyDto, MoneyDto>());
            settings.Converters.Add(new InterfaceConverter<IChantierDto, ChantierDto>());
            settings.Converters.Add(new InterfaceConverter<IUtilisateurDto, UtilisateurDto>());
            return settings;
        }

        private class InterfaceConverter<TInterface, TClass> : CustomCreationConverter<TInterface> where TClass : TInterface, new()
        {
            /// <summary>
            /// Makes an empty TClass whatever the requested type; CustomCreationConverter then
            /// fills its properties from the JSON.
            /// </summary>
            public override TInterface Create(System.Type objectType) => new TClass();
        }
    }
}
