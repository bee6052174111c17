// Stands in for the toolkit's TouchEffect: attached Command, CommandParameter and NativeAnimation; a touch runs the command.
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    public static class TouchEffect
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(TouchEffect), null);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.CreateAttached("CommandParameter", typeof(object), typeof(TouchEffect), null);

        public static readonly BindableProperty NativeAnimationProperty =
            BindableProperty.CreateAttached("NativeAnimation", typeof(bool), typeof(TouchEffect), false);

        public static ICommand GetCommand(BindableObject b) => (ICommand)b.GetValue(CommandProperty);

        public static void SetCommand(BindableObject b, ICommand value) => b.SetValue(CommandProperty, value);

        public static object GetCommandParameter(BindableObject b) => b.GetValue(CommandParameterProperty);

        public static void SetCommandParameter(BindableObject b, object value) => b.SetValue(CommandParameterProperty, value);

        public static bool GetNativeAnimation(BindableObject b) => (bool)b.GetValue(NativeAnimationProperty);

        public static void SetNativeAnimation(BindableObject b, bool value) => b.SetValue(NativeAnimationProperty, value);

        /// <summary>
        /// A finger touching the view and lifting: runs its Command with its CommandParameter when
        /// the command can execute. Returns whether it ran.
        /// </summary>
        public static bool SendTouch(BindableObject view)
        {
            ICommand command = GetCommand(view);
            object parameter = GetCommandParameter(view);
            if (command == null || !command.CanExecute(parameter))
                return false;
            command.Execute(parameter);
            return true;
        }
    }
}
