/*
 * Keeps a list of registered tree views and calls RefreshTree on each, in registration order, when
 * Refresh runs. A view registered twice is refreshed twice, and Unregister removes only one entry.
 */
using System.Collections.Generic;
using System.Collections;

namespace RapidHDL
{
    public class DisplayManager
    {
        private ArrayList oTreeViews;

        public DisplayManager()
        {
            oTreeViews = new ArrayList();
        }

        public void RegisterTreeView(HardwareTreeVeiw poTreeView)
        {
            oTreeViews.Add(poTreeView);
        }

        public void Refresh()
        {
            foreach (HardwareTreeVeiw oTreeView in oTreeViews)
            {
                oTreeView.RefreshTree();
            }
        }

        public void UnregisterTreeView(HardwareTreeVeiw poTreeView)
        {
            oTreeViews.Remove(poTreeView);
        }
    }
}
