/*
 * Shows a validation failure to the user in an error message box over the active form.
 */
using System.Windows.Forms;
using Garvelin.Common;
using Garvelin.Desktop.Common;
using Garvelin.Desktop.Controls;
using System.Text;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Core;
using Garvelin.Desktop.IO;


namespace Garvelin.ThunderCloud
{
	public class ThunderCloudHelper
	{
		public static void ShowValidationError(string error)
		{
			StringBuilder status = new StringBuilder();

			// The vocabulary text is a format string whose {0} receives the error.
			status.AppendFormat(VocabularyService.Instance.GetText("ThunderCloudHelper.ShowValidationError.ValidationFailed"), error);
			GarvelinMessageBox.Show(Form.ActiveForm, status.ToString(), MessageBoxButtons.OK, GarvelinMessageBox.GarvelinMessageBoxIcon.Error);
		}
	}
}
