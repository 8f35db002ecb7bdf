/*
 * Loads the user's subscriptions into a read-only, sortable grid. On load it shows a progress
 * dialog, fetches the list from the presenter and binds it; if that fails, it shows an error
 * message and closes the form. Date cells holding DateTime.MaxValue or MinValue display a
 * not-applicable text, and other dates use the vocabulary's date format.
 */
using System;
using System.Windows.Forms;

using Garvelin.Desktop.Controls;
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Presentation;
using PRITEDEX.Freedom.Service;

namespace PRITEDEX.Freedom.Desktop.UI
{
	public partial class SubscriptionView : GarvelinTitledForm
	{
		private readonly VocabularyService _vocab;
		private readonly SubscriptionPresenter _subs;
		private readonly ProgressDialog _progressDialog;
		public SubscriptionView()
		{
			InitializeComponent();
			_vocab = VocabularyService.Instance;
			_subs = new SubscriptionPresenter();
			_progressDialog = new ProgressDialog(this);
			// Adding the dialog to components means the form's Dispose also disposes it.
			components.Add(_progressDialog);
		}
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			try
			{
				_progressDialog.Show(this);
				_progressDialog.UpdateProgress(new ProgressEventArgs(0, ProgressType.Complete, _vocab.GetText("SubscriptionView.ConnectingToServer")));
				// Pumps pending messages so the progress dialog can paint before List runs on this
				// thread.
				Application.DoEvents();
				bindingSource1.DataSource = new SortableBindingList<ISubscription>(_subs.List());
			}
			catch (Exception)
			{
				GarvelinMessageBox.Show(this, "ProductUpdateService.FeedDownloadFailed", MessageBoxButtons.OK);
				Close();
			}
			// Reached after both success and failure, so the dialog is hidden even after Close in
			// the catch.
			_progressDialog.Hide();
		}
		private void closeButton_Click(object sender, EventArgs e)
		{
			Close();
		}
		private void dataGridList_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			if (e.Value != null && e.Value is DateTime)
			{
				// These extreme values mean the subscription has no real start or expiry date.
				if ((DateTime)e.Value == System.DateTime.MaxValue || (DateTime)e.Value == System.DateTime.MinValue)
				{
					e.Value = _vocab.GetText("FieldValue.NotApplicable");
					return;
				}
				e.Value = _vocab.GetFormat("DateFormat", e.Value);
			}
		}
	}
}
