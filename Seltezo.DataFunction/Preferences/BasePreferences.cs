/*
 * Groups every preference that derives from this base under one shared category name.
 */
using Spotfire.Dxp.Application.Extension;

namespace Seltezo.DataFunction.Preferences
{
    public abstract class BasePreferences :CustomPreference
    {
        public override string Category
        {

            get { return "SeltezoDataFunction"; }
        }

       
    }
}
