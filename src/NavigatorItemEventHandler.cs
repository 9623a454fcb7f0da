/*
 * Subscribes itself to a navigator item's COM event connection point and forwards single-item
 * selections to the property grid through the adapter controller. Connect must come first: it
 * stores the connection point and the advise cookie that Disconnect later passes to Unadvise.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using torneTec.ProjectExperimentInternalLib5;
using torneTec.Common.MessageHandler;

namespace torneTec.SignalEditor.ControlDeskAdapter
{
    /// <summary>
    /// NavigatorItemEventHandler-Class (events of navigator).
    /// </summary>
    internal class NavigatorItemEventHandler : IDSNavigatorItemEvents
    {
        /// <summary>
        /// Advise cookie, -1 until Connect has subscribed.
        /// </summary>
        private int cookie = -1;
        private IConnectionPoint icp;

        #region IDSNavigatorItemEvents Members

        public void Connect(IDSNavigatorItem item)
        {
            IConnectionPointContainer icpContainer = item as IConnectionPointContainer;
            if (icpContainer != null)
            {
                Guid navigatorItemEventsGuid = typeof(IDSNavigatorItemEvents).GUID;
                try
                {
                    IEnumConnectionPoints epoints;
                    icpContainer.EnumConnectionPoints(out epoints);
                    // Lookup errors are swallowed, leaving icp null, so no subscription is made
                    // and Disconnect does nothing.
                    icpContainer.FindConnectionPoint(ref navigatorItemEventsGuid, out icp);

                }
                catch (Exception)
                {
                }
                if (icp != null)
                {
                    icp.Advise(this, out cookie);
                }
            }
        }

        public void Disconnect()
        {
            if (icp != null)
            {
                icp.Unadvise(cookie);
            }
        }

        public void ItemChanged(IDSNavigatorItem Item, string Property)
        {
        }

        public void ItemSelected(IDSNavigatorItem Item, int SelectedCount)
        {
            // Zero or several selected items are ignored.
            if (SelectedCount == 1)
            {
                AdapterController.Instance.SelectNavItemInPropGrid(Item);
            }
        }

        #endregion
    }
}
