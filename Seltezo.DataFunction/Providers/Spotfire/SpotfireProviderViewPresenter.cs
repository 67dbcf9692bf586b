/*
 * View presenter for the Spotfire library provider, built through composition from the model
 * exported as "spotfire". Linking it to another provider presenter copies that presenter's model
 * into the Spotfire model, which gives catalog loading its starting path. Login and Logout do
 * nothing here. Log messages are titled with the linked provider's name and stored as LastMessage.
 */
using System.ComponentModel.Composition;
using Seltezo.DataFunction.Models;
using Seltezo.DataFunction.Presenters;
using Spotfire.Dxp.Data.DataFunctions;

namespace Seltezo.DataFunction.Providers.Spotfire
{
    [Export("spotfire", typeof(ProviderViewPresenter))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SpotfireProviderViewPresenter : ProviderViewPresenter
    {
        private ProviderViewPresenter _otherProviderViewPresenter;
        public override BaseProviderModel ProviderModel
        {
            get
            {
                return _providerModel;
            }
            protected set
            {
                _providerModel = value;

            }
        }
        /// <summary>
        /// Gives null if ProviderModel is not a SpotfireProviderModel.
        /// </summary>
        private SpotfireProviderModel InnerModel
        {
            get
            {
                return ProviderModel as SpotfireProviderModel;
            }
        }

        public ProviderViewPresenter OtherProviderPresenter
        {
            get { return _otherProviderViewPresenter; }
            set
            {
                _otherProviderViewPresenter = value;

                // Setting null leaves the previously linked model on the Spotfire model.
                if (_otherProviderViewPresenter != null)
                {
                    InnerModel.OtherProviderModel = _otherProviderViewPresenter.ProviderModel;
                }
            }
        }

        [ImportingConstructor]
        public SpotfireProviderViewPresenter([Import("spotfire", typeof(BaseProviderModel))] BaseProviderModel p_providerModel)
            : base(p_providerModel, "spotfire")
        {

            
        }

       
        public override void Login()
        {

        }

        public override void Logout()
        {

        }

        /// <summary>
        /// OtherProviderPresenter must be set, because its ProviderName goes into the title.
        /// Details falls back to the message text when none is given.
        /// </summary>
        protected override LogMessage LogMessage(string p_message, LogMessageType p_messageType = LogMessageType.Info,
            string p_details = null)
        {
            
            
            var message = new LogMessage
            {
                Title = OtherProviderPresenter.ProviderName + " Data function by Seltezo",
                Message = p_message,
                Details = p_details ?? p_message,
                MessageType = p_messageType
            };

            LastMessage = message;
            return message;
        }
    }
}
