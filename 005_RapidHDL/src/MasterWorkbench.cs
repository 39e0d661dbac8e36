/*
 * Holds a named set of RapidHardware designs and opens one of them in its GUI. The constructor
 * calls the overridable ConfigureSettings, BuildRapidHardwares and BuildRapidHardware in that
 * order, so a subclass fills the shared Settings and registers its designs before any design is
 * shown. ShowWorkbench picks a design directly or through a selection form, and ShowHardware can
 * push the master Settings into that design before starting it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RapidHDL
{
    public class MasterWorkbench
    {
        private Dictionary<string, RapidHardware> dicRapidHardwares;

        private bool bUseMasterSettings = true;
        public bool UseMasterSettings
        {
            get { return bUseMasterSettings; }
            set { bUseMasterSettings = value; }
        }
        

        private Settings oSettings;
        public Settings Settings
        {
            get { return this.oSettings; }
        }

        virtual public RapidHardware BuildRapidHardware()
        {
            return (null);
        }

        virtual public bool BuildRapidHardwares()
        {
            return(true);
        }

        public void RegisterRapidHardware(string psName, RapidHardware poRapidHardware)
        {
            // Registering the same name twice replaces the earlier design.
            if (dicRapidHardwares.ContainsKey(psName))
            {
                dicRapidHardwares[psName] = poRapidHardware;
            }
            else
            {
                dicRapidHardwares.Add(psName, poRapidHardware);
            }
        }

        virtual public void ConfigureSettings()
        {
        }

        public MasterWorkbench()
        {
            this.oSettings = new Settings();

            // ConfigureSettings runs before the dictionary below is created, so an override must
            // not call RegisterRapidHardware.
            this.ConfigureSettings();

            dicRapidHardwares = new Dictionary<string, RapidHardware>();

            BuildRapidHardwares();

            // The design from BuildRapidHardware is registered last as "default", replacing any
            // "default" registered by BuildRapidHardwares; a null result registers nothing.
            RapidHardware loRapidHardware = this.BuildRapidHardware();
            if (loRapidHardware != null)
                RegisterRapidHardware("default", loRapidHardware);

        }

        public RapidHardware this[string sName]
        {
            get
            {
                return dicRapidHardwares[sName];
            }
        }

        public Dictionary<string, RapidHardware> RapidHardwares
        {
            get
            {
                return dicRapidHardwares;
            }
        }

        public void ShowWorkbench()
        {
            string lsRapidHardware = "default";
            // With exactly one design, its name is used whatever it is. Otherwise "default" is
            // tried, and the selection form is shown only if that name is missing.
            if (dicRapidHardwares.Count == 1)
            {
                foreach (string lsHardware in dicRapidHardwares.Keys)
                {
                    lsRapidHardware = lsHardware;
                }
            }
            if (false == dicRapidHardwares.ContainsKey(lsRapidHardware))
            {
                FSelectHardware lForm = new FSelectHardware();
                lForm.Initialize(this);
                Application.Run(lForm);
                lsRapidHardware = lForm.SelectedHardware;
                if (lsRapidHardware == "") return;
            }
            this.ShowHardware(lsRapidHardware);
        }

        public void ShowHardware(string psRapidHardwareName)
        {
            RapidHardware loRapidHardware = this[psRapidHardwareName];
            // An unregistered name throws KeyNotFoundException in the indexer first, so this check
            // catches only a name that was registered with null.
            if (loRapidHardware == null) throw new Exception("hardware named " + psRapidHardwareName + " does not exist");
            if (bUseMasterSettings) loRapidHardware.ReplaceSettings(this.oSettings);
            loRapidHardware.StartRapidHardware();
            loRapidHardware.LaunchGUI(true);
        }
    }
}
