using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Seltezo.DataFunction.Models;
using Seltezo.DataFunction.Presenters;
using Seltezo.DataFunction.Providers.Spotfire;
using ApplicationContext = Seltezo.DataFunction.Context.ApplicationContext;

namespace Seltezo.DataFunction.Views
{
	/// <summary>
	/// The administration window of a provider's data functions: login and logout on the provider,
	/// the data functions of the library, and New, Edit and Delete of a data function.
	/// </summary>
	public partial class DataFunctionsAdministrationView : Form
	{
		private readonly DataFunctionsAdministrationPresenter _presenter;
		private readonly BaseProviderDataFunctionsView _dataFunctionsView;

		public DataFunctionsAdministrationView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The "spotfire" view shows the library through the presenter's spotfire presenter, the
		/// one linked to the provider's presenter.
		/// </summary>
		public DataFunctionsAdministrationView(DataFunctionsAdministrationPresenter p_presenter) : this()
		{
			_presenter = p_presenter;
			_dataFunctionsView = ApplicationContext.Context.GetProviderExportedValue<BaseProviderDataFunctionsView>("spotfire");
			_dataFunctionsView.Presenter = _presenter.CurrentSpotfireViewPresenter;
			_dataFunctionsView.Dock = DockStyle.Fill;
			// Row 1 is the 100% row between the button row and the status row.
			pnlMain.Controls.Add(_dataFunctionsView, 0, 1);
			cboDisplayMode.SelectedIndex = (int)DisplayMode.ByLibraryPath;
			cboDisplayMode.SelectedIndexChanged += OnDisplayModeChanged;

			_presenter.PropertyChanged += OnPresenterPropertyChanged;
			_presenter.DataFunctionSaved += OnDataFunctionsChanged;
			_presenter.AfterDelete += OnDataFunctionsChanged;
			_presenter.Editing += OnEditing;
			_presenter.BeforeDelete += OnBeforeDelete;
			Closed += OnClosed;
			ShowMessage(_presenter.LastMessage);
		}

		private void OnClosed(object sender, EventArgs e)
		{
			// The presenter no longer calls into a closed window.
			_presenter.PropertyChanged -= OnPresenterPropertyChanged;
			_presenter.DataFunctionSaved -= OnDataFunctionsChanged;
			_presenter.AfterDelete -= OnDataFunctionsChanged;
			_presenter.Editing -= OnEditing;
			_presenter.BeforeDelete -= OnBeforeDelete;
		}

		private void OnPresenterPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if ("LastMessage" == e.PropertyName)
			{
				ShowMessage(_presenter.LastMessage);
			}
		}

		/// <summary>
		/// Shows a message in the status line, coloured by its type. A null message leaves the line
		/// as it was.
		/// </summary>
		private void ShowMessage(LogMessage p_message)
		{
			if (p_message != null)
			{
				tslInfo.Text = p_message.Message;
				switch (p_message.MessageType)
				{
					case LogMessageType.Warning:
						tslInfo.ForeColor = Color.Orange;
						break;
					case LogMessageType.Error:
						tslInfo.ForeColor = Color.Red;
						break;
					default:
						tslInfo.ForeColor = Color.Black;
						break;
				}
			}
		}

		private void OnDataFunctionsChanged(object sender, EventArgs e)
		{
			_presenter.LoadExistingDataFunctionsForProvider();
		}

		private void OnDisplayModeChanged(object sender, EventArgs e)
		{
			var spotfireView = _dataFunctionsView as SpotfireDataFunctionsView;
			if (spotfireView != null)
			{
				spotfireView.CatalogDisplayMode = (DisplayMode)cboDisplayMode.SelectedIndex;
				_presenter.LoadExistingDataFunctionsForProvider();
			}
		}

		/// <summary>
		/// The selected data function opens in the editor, in edit mode.
		/// </summary>
		private void OnEditing(object sender, CancelEventArgs e)
		{
			if (e.Cancel)
			{
				return;
			}
			using (var editDataFunctionView = new EditDataFunctionView(_presenter.CurrentSpotfireViewPresenter, true))
			{
				editDataFunctionView.ShowDialog(this);
			}
		}

		/// <summary>
		/// A delete goes on only once the user confirmed it.
		/// </summary>
		private void OnBeforeDelete(object sender, DeleteFunctionCancelEventArgs e)
		{
			e.Cancel = MessageBox.Show(this, "Do you really want to delete the data function " + e.Function.LibraryPath + "/" + e.Function.Name + " ?",
				"Deleting Data Function", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes;
		}

		private void btnLogin_Click(object sender, EventArgs e)
		{
			_presenter.Login();
		}

		private void btnLogout_Click(object sender, EventArgs e)
		{
			_presenter.Logout();
		}

		private void btnRefresh_Click(object sender, EventArgs e)
		{
			_presenter.LoadExistingDataFunctionsForProvider();
		}

		/// <summary>
		/// Browses the provider's functions to save one as a data function.
		/// </summary>
		private void btnNew_Click(object sender, EventArgs e)
		{
			using (var providerFunctionsView = new ProviderFunctionsView(_presenter.ProviderName, _presenter.CurrentProviderViewPresenter))
			{
				providerFunctionsView.ShowDialog(this);
			}
		}

		private void btnEdit_Click(object sender, EventArgs e)
		{
			var function = _presenter.CurrentSpotfireViewPresenter.SelectedFunctionCatalogElement;
			if (function != null)
			{
				_presenter.Edit(function);
			}
		}

		private void btnDelete_Click(object sender, EventArgs e)
		{
			var function = _presenter.CurrentSpotfireViewPresenter.SelectedFunctionCatalogElement;
			if (function != null)
			{
				_presenter.Delete(function);
			}
		}
	}
}
