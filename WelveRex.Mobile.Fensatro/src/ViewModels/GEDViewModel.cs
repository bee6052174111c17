/*
 * Shows and manages the documents of the worksite selected in GlobaleContext, using the folder and
 * worksite codes read at each call. Every service call checks the response status: on Ok the view
 * model updates its state, and on any other status it stores the response's exception in
 * LastException. Opening a document reuses a copy kept in the device's documents folder and
 * downloads its bytes only when that copy is missing. Files from the file picker or the camera go
 * through CreateNewDocumentOnDatabase, which checks the size limit before uploading. A successful
 * upload, delete or rename reloads the list from the server, so ListDocumentChantier shows the
 * change.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using WelveRex.Mobile.Fensatro.Dto;
using WelveRex.Mobile.Fensatro.Enum;
using WelveRex.Mobile.Fensatro.Models;
using WelveRex.Mobile.Fensatro.Models.DTO;
using WelveRex.Mobile.Fensatro.Models.Parameters;
using WelveRex.Mobile.Fensatro.Services.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WelveRex.Mobile.Fensatro.ViewModels
{
    public class GEDViewModel : BaseViewModel
    {
        private readonly IDocumentGedDataService documentGedService;
        private bool listRefreshing;

        public bool ListRefreshing
        {
            get { return listRefreshing; }
            set
            {
                // Equal values return early, so bound views get no PropertyChanged notification
                // when nothing changed.
                if (listRefreshing == value)
                    return;

                listRefreshing = value;
                OnPropertyChanged(nameof(ListRefreshing));
            }
        }

        private ObservableCollection<WebDocumentGed> listDocumentChantier;
        public ObservableCollection<WebDocumentGed> ListDocumentChantier
        {
            get { return listDocumentChantier; }
            set
            {
                // ObservableCollection does not override Equals, so this compares references: a
                // different collection instance always raises the notification, even when it holds
                // the same items.
                if (object.Equals(listDocumentChantier, value))
                    return;

                listDocumentChantier = value;
                OnPropertyChanged(nameof(ListDocumentChantier));
            }
        }

        public GEDViewModel(IDocumentGedDataService documentGedService)
        {
            this.documentGedService = documentGedService;
        }

        [RefreshList]
        public async Task RefreshList(LoadType loadType)
        {
            // The codes are read at call time, so the list follows whichever folder and worksite
            // GlobaleContext holds now; loadType is passed to the service unchanged.
            var strCodeDossier = GlobaleContext.Dossier.Code;
            var strCodeChantier = GlobaleContext.WorkSite.Code;
            var response = await documentGedService.GetListeDocuments(strCodeDossier, strCodeChantier, loadType);

            if (response.Status == ResponseStatus.Ok)
            {
                // The whole collection is replaced rather than edited in place.
                ListDocumentChantier = response.Value;
            }
            else
            {
                // On failure the previous list stays bound and unchanged.
                LastException = response.Exception;
            }
        }

        [LoadingIndicator("Récupération d'un fichier sur la base de données...")]
        public async Task OpenDocument(WebDocumentGed oDocument)
        {
            string storagePath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            // The local file is named after RenduGUID plus Extension appended as is; for example,
            // RenduGUID "abc" with Extension ".pdf" gives <documents>/abc.pdf.
            string strFullPath = storagePath + "/" + oDocument.RenduGUID + oDocument.Extension;

            // When a copy already exists at this path, it is opened with no server call.
            if (!File.Exists(strFullPath))
            {
                //Le fichier n'est pas sur le téléphone. On en fait doncmla demande au serveur
                var response = await documentGedService.GetRenduFromGuid(oDocument.RenduGUID);
                if (response.Status == ResponseStatus.Ok)
                {
                    // An Ok response with a null Value writes nothing, opens nothing and shows no
                    // message.
                    if (response.Value != null)
                    {
                        //Le fichier a été trouvé sur la base de données. On peut donc l'enregistrer
                        MessageBusy = "Enregistrement sur l'appareil...";

                        // The bytes must be on disk before OpenFile runs, because OpenFile opens
                        // the file by its path.
                        File.WriteAllBytes(strFullPath, response.Value.DocumentBrut);

                        await OpenFile(strFullPath);
                    }
                }
                else
                {
                    LastException = response.Exception;
                }
            }
            else
            {
                await OpenFile(strFullPath);
            }
        }

        /// <summary>
        /// Errors from building the file or launching it are shown in an alert and not passed to
        /// the caller.
        /// </summary>
        private async Task OpenFile(string strFullPath)
        {
            try
            {
                FileBase file = new ReadOnlyFile(strFullPath);

                await Launcher.OpenAsync(new OpenFileRequest("Document", file));
            }
            catch (Exception exp)
            {
                await Application.Current.MainPage.DisplayAlert("Erreur", $"Impossible d'ouvrir le document: {exp.Message}", "OK");
            }
        }

        /// <summary>
        /// A cancelled pick returns null and nothing is uploaded; errors from picking or uploading
        /// are shown in an alert.
        /// </summary>
        public async Task SendDocumentFromMediaPicker()
        {
            try
            {
                //Sélectionner un fichier
                var pickResult = await FilePicker.PickAsync();

                if (pickResult != null)
                {
                    await CreateNewDocumentOnDatabase(new FileInfo(pickResult.FullPath));
                }
            }
            catch (Exception exp)
            {
                await Application.Current.MainPage.DisplayAlert("Erreur", exp.Message, "OK");
            }
        }

        public async Task SendDocumentFromCamera()
        {
            try
            {
                //Capture d'un document
                var captureResult = await MediaPicker.CapturePhotoAsync();

                if (captureResult != null)
                {
                    string strFullPath = captureResult.FullPath;

                    // The user names the photo before upload; the name typed here becomes the
                    // stored file name.
                    string strNouveauNom = await Application.Current.MainPage.DisplayPromptAsync("Nom du document",
                                                                                               "Quel sera le nom du document?",
                                                                                               "OK",
                                                                                                "Cancel");

                    // A cancelled prompt (null) or an empty name stops the upload and shows an
                    // error; the captured photo keeps its original name.
                    if (!string.IsNullOrEmpty(strNouveauNom))
                    {
                        FileInfo oCurrentFile = new FileInfo(strFullPath);

                        // The directory and extension are kept and only the base name changes; for
                        // example, /cache/IMG_1.jpg renamed to "Facture" becomes
                        // /cache/Facture.jpg.
                        var strNewPath = oCurrentFile.Directory.FullName + "/" + strNouveauNom + oCurrentFile.Extension;
                        File.Move(captureResult.FullPath, strNewPath);

                        //On vérifie que le changment de nom a été pris en charge
                        if (File.Exists(strNewPath))
                        {
                            strFullPath = strNewPath;
                        }

                        //On compte lancer la procedure de création du document
                        await CreateNewDocumentOnDatabase(new FileInfo(strFullPath));
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Erreur", "Le fichier doit-avoir un nom", "OK");
                    }
                }
            }
            catch (Exception exp)
            {
                await Application.Current.MainPage.DisplayAlert("Erreur", exp.Message, "OK");
            }
        }

        [LoadingIndicator("Ajout d'un document dans la base de données...")]
        private async Task CreateNewDocumentOnDatabase(FileInfo oFile)
        {
            //Ajout du document dans la base de données
            var oLongueur = oFile.Length;
            // Both operands are integers, so the division truncates before the result becomes a
            // double: 15,999,999 bytes gives 15 and is accepted, while 16,000,000 gives 16 and is
            // rejected.
            double sizeInMegabytes = oLongueur / 1000000;

            if (sizeInMegabytes < 16)
            {
                BinaryReader oBinaryReader = new BinaryReader(new FileStream(oFile.FullName, FileMode.Open, FileAccess.Read));
                // The whole file is read into memory in one call; the size check above keeps the
                // length well inside the int range.
                var fileData = oBinaryReader.ReadBytes((int)oLongueur);
                oBinaryReader.Close();

                // The model takes the current folder and worksite codes and the file's name with
                // its extension; after a camera capture, this is the name the user typed.
                AddDocumentModel oAddDocument = new AddDocumentModel
                {
                    strCodeDossier = GlobaleContext.Dossier.Code,
                    strCodeChantier = GlobaleContext.WorkSite.Code,
                    strFileName = oFile.Name,
                    fileData = fileData
                };

                var resultAdd = await documentGedService.AddDocument(oAddDocument);

                if (resultAdd.Status == ResponseStatus.Ok)
                {
                    //Le document est créé dans la base de données. On peut donc rafraîchir la liste
                    await RefreshList(LoadType.LoadFromServer);
                }
                else
                {
                    LastException = resultAdd.Exception;
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Erreur", "Le fichier dépasse la taille maximale autorisée", "OK");
            }
        }

        [LoadingIndicator("Suppression d'un document...")]
        public async Task DeleteDocument(WebDocumentGed oDocument)
        {
            // The delete uses the document's guid, not RenduGUID, and leaves any local copy at the
            // RenduGUID path in the documents folder untouched.
            DocumentDeleteParameters oDocumentDeleteParameter = new DocumentDeleteParameters(oDocument.guid);
            var response = await documentGedService.DeleteDocument(oDocumentDeleteParameter);

            if (response.Status == ResponseStatus.Ok)
            {
                await RefreshList(LoadType.LoadFromServer);
            }
            else
            {
                LastException = response.Exception;
            }
        }

        public async Task RenameDocument(WebDocumentGed oDocument)
        {
            // The prompt runs before the loading indicator is shown.
            var strNouveauNom = await Application.Current.MainPage.DisplayPromptAsync("Nom du document",
                                                                                              "Quel sera le nouveau nom du document?",
                                                                                              "OK",
                                                                                               "Cancel");

            LoadingIndicatorVisibility(true);

            // The finally block hides the indicator on every path: an empty name, a failed
            // response, or an exception thrown by the service or the refresh.
            try
            {
                // A cancelled or empty name makes no server call; the indicator only flashes on
                // and off.
                if (!string.IsNullOrEmpty(strNouveauNom))
                {
                    MessageBusy = "Renommage d'un document...";

                    DocumentRenameParameters oDocumentRenameParameters = new DocumentRenameParameters(oDocument.guid, strNouveauNom);

                    var response = await documentGedService.RenameDocument(oDocumentRenameParameters);
                    if (response.Status == ResponseStatus.Ok)
                    {
                        await RefreshList(LoadType.LoadFromServer);
                    }
                    else
                    {
                        LastException = response.Exception;
                    }
                }
            }
            finally
            {
                LoadingIndicatorVisibility(false);
            }
        }
    }
}
