/*
 * Serves a provider's login panel through a Spotfire custom panel and handles its "Login" call.
 * Resources come from the presenter passed at construction. After a successful login the client is
 * notified with "authenticated", and then the data functions are refreshed and the panel is hidden
 * on the application thread.
 */
using System;
using System.Collections.Specialized;
using Seltezo.DataFunction.Presenters;
using Spotfire.Dxp.Application;
using Spotfire.Dxp.Application.Extension;
using Seltezo.DataFunction.Context;
using Spotfire.Dxp.Framework.ApplicationModel;

namespace Seltezo.DataFunction.Views
{
	public abstract class LoginPanelView : CustomPanelView<LoginPanelPresenter>
	{
		private LoginPanelPresenter _presenter = null;
	
		protected LoginPanelView(LoginPanelPresenter p_presenter) : base(p_presenter)
		{
			_presenter = p_presenter;
		}
		
		protected override void OnUpdateRequiredCore()
		{
		}

		protected override HttpContent GetResourceCore(string path, NameValueCollection query, LoginPanelPresenter snapshotNode)
		{
			return _presenter.GetLoginPanelSource(path);
		}
		
		protected override void ModifyCore(string p_method, string p_args, LoginPanelPresenter p_liveNode)
		{
			ApplicationThread applicationThread = ApplicationContext.Context.GetService<ApplicationThread>();
			// The method name match is case-sensitive, and any other method is ignored.
			if ("Login".Equals(p_method))
			{
				bool isLogin = false;
				// isLogin is set inside the application-thread invocation and tested after it
				// returns.
				applicationThread.Invoke(new ApplicationInvocation(() => isLogin = p_liveNode.Login(p_args)));
				if (isLogin)
                {
					this.InvokeClientEventHandler("authenticated");
					applicationThread.Invoke(new ApplicationInvocation(() =>
					{
						p_liveNode.RefreshDataFunctions();
						p_liveNode.Visible = false;
					}));
                }
			}
		}
	}
}
