using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Data;
using Telerik.Windows.Controls.Data.DataForm;

namespace RalreLia.Wpf.Assets.Controls
{
    /// <summary>
    /// Command provider which allows the developer to use customized RETURN keyboard command handling behavior in RadDataForm.
    /// </summary>
    public class ReturnKeyboardCommandProvider : DataFormCommandProvider
    {
        /// <summary>
        /// Provides the commands for the key that is pressed.
        /// </summary>
        /// <param name="args">The <see cref="T:System.Windows.Input.KeyEventArgs" /> instance containing the event data.</param>
        /// <returns>
        /// A <see cref="T:System.Collections.Generic.List`1" /> of commands.
        /// </returns>
        public override List<DelegateCommandWrapper> ProvideCommandsForKey(KeyEventArgs args)
        {
            // The base commands are the starting point, and for Return they are replaced outright.
            List<DelegateCommandWrapper> commands = base.ProvideCommandsForKey(args);

            if (args.Key == Key.Return)
            {
                // If the user has clicked on a TextBox with AcceptsReturn set to true, skip the CommitEdit command and instead add a return.
                if (args.OriginalSource is TextBox && (args.OriginalSource as TextBox).AcceptsReturn)
                {
                    TextBox tb = args.OriginalSource as TextBox;
                    commands.Clear();
                    tb.SelectionStart = tb.Text.Length;
                    tb.Focus();
                }
                else
                {   // If the TextBox doesn't accept RETURN, proceed with the command.
                    // In any other control Enter commits the current edit instead of running the
                    // default Return commands.
                    commands.Clear();
                    commands.Add(new DataFormDelegateCommandWrapper(RadDataFormCommands.CommitEdit,this.DataForm));
                }
            }

            // Focus is handed back to the data form only when some command will run, and the key
            // is then marked handled so it is not processed again.
            if (commands.Count > 0)
            {
                commands.Add(new DataFormDelegateCommandWrapper(() =>
                {
                    this.DataForm.AcquireFocus();
                }, 100, this.DataForm));
                args.Handled = true;
            }

            return commands;
        }
    }
}
