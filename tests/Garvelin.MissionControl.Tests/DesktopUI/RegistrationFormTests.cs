/*
 * Checks that the registration form refuses an unlock code it cannot activate. The contact fields
 * are filled, the typed code is shown reformatted into dash-separated groups, and the activate
 * button is clicked while a scripted step captures and closes the dialog that appears. The test
 * then asserts that the dialog's text contains the vocabulary's incorrect-unlock-code message,
 * that neither an OK result nor a restart was set, and that the typed email was saved to the
 * desktop settings.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Garvelin.MissionControl.Tests.Settings;
using PRITEDEX.Freedom.Desktop.UI;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;
using Xunit;

namespace Garvelin.MissionControl.Tests.DesktopUI
{
    [Collection("Settings store")]
    public class RegistrationFormTests
    {
        /// <summary>
        /// The fixture parameter ties the class to the settings store collection's fixture; the
        /// body does not use it.
        /// </summary>
        public RegistrationFormTests(SettingsStoreFixture store)
        {
        }

        [Fact]
        public void TheRegistrationFormRefusesAWrongUnlockCodeAndKeepsTheDetails()
        {
            // The form is not shown: any close other than a successful activation ends the process.
            var form = new Registration();
            ModalDialogs.Find<TextBox>(form, "_txtFirstName").Text = "Ann";
            ModalDialogs.Find<TextBox>(form, "_txtLastName").Text = "Pilot";
            ModalDialogs.Find<TextBox>(form, "_txtEmail").Text = "ann@example.org";
            ModalDialogs.Find<TextBox>(form, "_txtTelephone").Text = "0123";
            var unlockCode = ModalDialogs.Find<TextBox>(form, "_txtUnlockCode");
            unlockCode.Text = "3333333333YYYYY33333";
            var activate = ModalDialogs.Find<Button>(form, "_btnActivate");
            // Twenty characters typed come back as four groups of five joined by dashes.
            Assert.Equal("33333-33333-YYYYY-33333", unlockCode.Text);
            Assert.True(activate.Enabled);

            string shown = null;
            using (var dialogs = new ModalDialogs(box =>
            {
                // Every non-public string field of the dialog is read by reflection and joined
                // with |, so the expected message is found whichever field holds it.
                shown = string.Join("|", box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                    .Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(box)));
                box.Close();
                return true;
            }))
            {
                // Control.OnClick is protected; invoking it by reflection raises the button's
                // Click without the form being shown.
                typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(activate, new object[] { EventArgs.Empty });
                Assert.True(dialogs.AllDone);
            }
            Assert.Contains(VocabularyService.Instance.GetText("Registration.IncorrectUnlockCode"), shown);
            Assert.NotEqual(DialogResult.OK, form.DialogResult);
            Assert.False(form.ShouldRestartApplication);
            // Loaded from the settings store, so the typed email must have been written there
            // despite the failed activation.
            Assert.Equal("ann@example.org", SettingsBase.Load<DesktopSettings>().EmailAddress);
        }
    }
}
