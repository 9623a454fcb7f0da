/*
 * Forwards the signal editor's property requests to the host property grid, resolving the grid
 * service lazily and reporting any exception as an internal error with a per-operation code
 * instead of throwing.
 */
using System;
using torneTec.SignalEditor.ViewLibrary;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.SignalEditor.ControlDeskAdapter
{
    internal class PropertyAdapter : torneTec.SignalEditor.ViewLibrary.IProperties
    {
        #region IProperties Members

        private torneTec.Visualization.PropertyGrid.IXGrid propertyGrid;
        /// <summary>
        /// Fetched on each access while still null, so a grid that was unavailable at first is
        /// picked up later; if it stays null the calls below throw and the error is reported.
        /// </summary>
        protected torneTec.Visualization.PropertyGrid.IXGrid PropertyGrid
        {
            get
            {
                if (propertyGrid == null)
                {
                    propertyGrid = AdapterController.Instance.GetService<torneTec.Visualization.PropertyGrid.IXGrid>();
                }
                return propertyGrid;
            }
        }

        public void SelectObjects(object[] selection)
        {
            try
            {
                PropertyGrid.SetSelectedObjects(selection, null);
            }
            catch (Exception ex)
            {
                MessageAdapter.Instance.SendInternalError("1112", ex.ToString());
            }
        }
        public void BringToFront()
        {
            try
            { 
                PropertyGrid.BringToFront(); 
            }
            catch (Exception ex)
            {
                MessageAdapter.Instance.SendInternalError("1113", ex.ToString());
            }
        }
        public void Refresh()
        {
            try
            {
                PropertyGrid.Refresh();
            }
            catch (Exception ex)
            {
                MessageAdapter.Instance.SendInternalError("1114", ex.ToString());
            }
        }
        /// <summary>
        /// Only drops the cached reference; the next access resolves the grid service again.
        /// </summary>
        public void ShutDown()
        {
            try
            {
                if (propertyGrid != null)
                {
                    propertyGrid = null;
                }
            }
            catch (Exception ex)
            {
                MessageAdapter.Instance.SendInternalError("1115", ex.ToString());
            }
        }
        
        #endregion
    }
}
