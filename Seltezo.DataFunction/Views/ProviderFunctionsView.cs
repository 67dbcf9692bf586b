using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Seltezo.DataFunction.Context;
using Seltezo.DataFunction.Models;
using Seltezo.DataFunction.Presenters;
using log4net;
using ApplicationContext = Seltezo.DataFunction.Context.ApplicationContext;

namespace Seltezo.DataFunction.Views
{
	/// <summary>
	/// The form containing the provider view displaying the functions available,
	/// a bottom tool strip which shows status information and the Select and Close buttons
	/// </summary>
	public partial class ProviderFunctionsView : Form
	{
		private static readonly ILog Logger = LogManager.GetLogger(typeof(ProviderFunctionsView));

		private BaseProviderDataFunctionsView _providerLibraryView;
		private ProviderViewPresenter _presenter = null;
		/// <summary>
		/// Flag to know if the editor is already open
		/// </summary>
		private bool _currentlyEditing = false;

		public bool ProviderShowEditor { get; set; }

		public ProviderFunctionsView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Constructor with the name of the provider to display
		/// </summary>
		/// <param name="p_providerName"></param>
		public ProviderFunctionsView(string p_providerName, ProviderViewPresenter p_presenter = null, bool p_showFolderOnly = false, bool p_showEditor = true):this()
		{
			_providerLibraryView = ApplicationContext.Context.GetProviderExportedValue<BaseProviderDataFunctionsView>(p_providerName);
			_providerLibraryView.ShowFolderOnly = p_showFolderOnly;
			// A given presenter replaces the view's own, so the view and the form share one.
			// Otherwise the form takes the view's presenter.
			if (p_presenter != null)
			{
				_providerLibraryView.Presenter = p_presenter;
				Presenter = p_presenter;
			}
			else
			{
				Presenter = _providerLibraryView.Presenter;
			}

			// Row 1 is the 100% row between the label row and the button row.
			pnlMain.Controls.Add(_providerLibraryView, 0, 1);
			_providerLibraryView.Dock = DockStyle.Fill;
			Closed += ProviderFunctionsView_Closed;
			Shown += ProviderFunctionsView_Shown;

			ProviderShowEditor = p_showEditor;
		}
	
		private void ProviderFunctionsView_Shown(object sender, EventArgs e)
		{
			// The catalog is loaded only once the form is shown, not in the constructor.
			_providerLibraryView.LoadCatalog();
		}

		private void ProviderFunctionsView_Closed(object sender, EventArgs e)
		{
			// Clearing Presenter removes this form's handlers, so the presenter no longer calls
			// into a closed form.
			Presenter = null;
		}

		/// <summary>
		/// Service library Presenter
		/// </summary>
		public ProviderViewPresenter Presenter
		{
			get { return _presenter; }
			// The old presenter's handlers are removed before the new ones are added, so none stay
			// on a replaced presenter or get added twice.
			set
			{
				//Unsubscribe event
				if (_presenter != null)
				{
					_presenter.PropertyChanged -= OnPresenterPropertyChanged;
					_presenter.Editing -= OnEditing;
				}

				//set Service Library Presenter
				_presenter = value;

				//Subscribe events
				if (_presenter != null)
				{
					_presenter.PropertyChanged += OnPresenterPropertyChanged;
					_presenter.Editing += OnEditing;
				}
			}
		}

		protected virtual void OnEditing(object sender, CancelEventArgs e)
		{
			// An already cancelled Editing event leaves the form untouched.
			if (e.Cancel)
			{
				return;
			}
			bool hasBeenCancelled = false;
			// When the editor is disabled, or an edit dialog is already open, the form closes
			// instead of opening another dialog.
			if (ProviderShowEditor && !_currentlyEditing)
			{
				try
				{
					_currentlyEditing = true;
					using (EditDataFunctionView editDataFunctionView = new EditDataFunctionView(this.Presenter, false))
					{
						// Any result other than OK counts as cancelled and closes this form. If the
						// dialog throws, the error is logged and the form stays open.
						hasBeenCancelled = editDataFunctionView.ShowDialog() != DialogResult.OK;
					}
				}
				catch (Exception ex)
				{
					Logger.Error("Error on editing.", ex);
				}
				finally
				{
					_currentlyEditing = false;
				}
			}
			else
			{
				hasBeenCancelled = true;
			}
			
			if (hasBeenCancelled)
			{
				Close();
			}
		}

		/// <summary>
		/// Updates the info label according to the presenter's last message
		/// </summary>
		/// <param name="sender">instance that raised the event</param>
		/// <param name="e">argument of the event (name of the property)</param>
		private void OnPresenterPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if ("LastMessage" == e.PropertyName)
			{
				// A null message leaves the label as it was.
				if (Presenter.LastMessage != null)
				{
					tslInfo.Text = Presenter.LastMessage.Message;
					switch (Presenter.LastMessage.MessageType)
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
		}

		private void btnCancel_Click(Object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// When "Select" button is clicked, 
		/// starts editing the selected provider function
		/// </summary>
		/// <param name="sender">who raised the event</param>
		/// <param name="e">arguments of raised event</param>
		private void btnSelect_Click(Object sender, EventArgs e)
		{
			_providerLibraryView?.Edit();
		}
	}
}
