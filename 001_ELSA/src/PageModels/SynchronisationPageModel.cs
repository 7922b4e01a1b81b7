/*
 * Builds the Suite connection form and runs a full sync with the Suite. ReloadData reads the last
 * sync date, host IP and port from Settings and rebuilds PropertyGroups as a general group plus a
 * group holding the sync button. Editing the IP or port saves both values through UpdateHost and
 * rebuilds the form. SyncWithSuite uploads, waits for the Suite import when needed, then
 * downloads, and reports progress through ShowLoadingState, HideLoadingState and ShowMessageOnUI,
 * which must be set before a sync starts. Every path ends by rebuilding the form and executing
 * ReloadUI.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using Xamarin.Forms;

using ELSA.Data;
using ELSA.Entities;
using ELSA.Services;
using ELSA.Entities.Properties;

namespace ELSA.PageModels
{
    public class SynchronisationPageModel : FormPageModel
    {
        /// <summary>
        /// Last sync time as read in ReloadData; it is DateTime.MinValue until a value is read.
        /// </summary>
        private DateTime _lastSyncDate { get; set; }

        public SynchronisationPageModel(IDatabaseService dataService) { }
        public Command<string> ShowLoadingState { get; set; }
        public Command HideLoadingState { get; set; }
        public Command ReloadUI { get; set; }
        public Command ShowMessageOnUI { get; set; }

        /// <summary>
        /// Because the method is async void, the caller cannot await it, so PropertyGroups may
        /// still be unset right after Init returns.
        /// </summary>
        public async void Init(Object data)
        {
            await this.ReloadData();
        }

        /// <summary>
        /// Declared with new, so a call through a FormPageModel reference runs the empty base hook
        /// instead of this one. It always returns 0.
        /// </summary>
        public new async Task<int> ReloadData()
        {
            var hostIp = "";
            var hostPort = 80;

            // If one settings read throws, the reads after it are skipped, leaving an empty IP and
            // port 80.
            try
            {
                this._lastSyncDate = await Settings.Instance.LastSync();
                hostIp = await Settings.Instance.LastKnowIPAddressSuite();
                hostPort = await Settings.Instance.SuiteCommunicationPort();
            }
            catch
            {
                // ignored
            }

            this.PropertyGroups = new ObservableCollection<PropertyGroup>();

            var group = new PropertyGroup(title: "Allgemein");

            var deviceId = DependencyService.Get<IDeviceService>().GetIdentifier();

            // DateTime.MinValue means no sync has been recorded, and the form shows "nie".
            var lastSyncValue = (this._lastSyncDate != DateTime.MinValue ? this._lastSyncDate.ToString() : "nie");

            // Each command reuses the other value read here, so changing the IP keeps the current
            // port and vice versa. Convert.ToInt32 throws on non-numeric port text.
            var updateIpAddress = new Command<string>((ip) => this.UpdateHost(ip, hostPort));
            var updatePort = new Command<string>((port) => this.UpdateHost(hostIp, Convert.ToInt32(port)));

            group.Add("Synchronisiert am", lastSyncValue, PropertyType.Generic, null);
            group.Add("Geräte-ID", deviceId, PropertyType.CopyableText, null);
            group.Add("Suite IP", hostIp, PropertyType.Text, updateIpAddress);
            group.Add("Suite Port", hostPort + "", PropertyType.Number, updatePort);

            this.PropertyGroups.Add(group);

            var synch = new PropertyGroup(title: "Synchronisation");
            synch.Add("", "Jetzt synchronisieren ...", PropertyType.SyncButton, new Command(() => this.SyncWithSuite()));
            this.PropertyGroups.Add(synch);

            return 0;
        }

        /// <summary>
        /// Both values are saved before the reload, so the rebuilt form shows what was just stored.
        /// ReloadUI must be set.
        /// </summary>
        async void UpdateHost(string ip, int port)
        {
            await Settings.Instance.SetLastKnowIPAddressSuite(ip);
            await Settings.Instance.SetSuiteCommunicationPort(port);

            await this.ReloadData();
            this.ReloadUI.Execute(null);
        }

        async void SyncWithSuite()
        {
            this.ShowLoadingState.Execute("Synchronisiere");

            var hostIp = await Settings.Instance.LastKnowIPAddressSuite();
            var hostPort = await Settings.Instance.SuiteCommunicationPort();
            var syncService = new SyncService(hostIp, hostPort);
            Console.WriteLine("HostIP" + hostIp);

            // The upload result picks the path. Successful goes on to the Suite reset and import
            // wait, Unnecessary skips straight to SyncDown, and any other state shows the
            // service's ErrorMessage.
            var syncUpState = await syncService.SyncUp();

            this.HideLoadingState.Execute(null);

            if(syncUpState == SyncService.SyncState.Successful || syncUpState == SyncService.SyncState.Unnecessary) {
                var importState = SyncService.SyncState.Successful;

    			if(syncUpState == SyncService.SyncState.AppOutdated) {
                	this.ShowMessageOnUI.Execute(syncService.ErrorMessage);
                } else if(syncUpState != SyncService.SyncState.Unnecessary) {
                	// After an upload that did something, the Suite is reset and then waited on.
                	// Only an import result of Successful goes on to SyncDown.
                	this.ShowLoadingState.Execute("Warte auf Suite-Import");

                	await syncService.ResetSuite();

					importState = await syncService.WaitForSuiteImport();
	                this.HideLoadingState.Execute(null);
                }

    			if(importState == SyncService.SyncState.Successful) {
	                this.ShowLoadingState.Execute("Importiere Daten");

	            	var syncDownState = await syncService.SyncDown();

	                this.HideLoadingState.Execute(null);



					// After a successful download the Suite is reset again, and a Demo tenant is
					// swapped for a real one.
					if(syncDownState == SyncService.SyncState.Successful) {
	                	this.ShowMessageOnUI.Execute("Synchronisation erfolgreich abgeschlossen!");


						await syncService.ResetSuite();

						this.SelectMandantIfNeccessary();

	                } else {
	   					// Unnecessary gets its own fixed message; every other failed state shows
	   					// the service's ErrorMessage.
	   					if(syncDownState == SyncService.SyncState.Unnecessary) {
	                    	this.ShowMessageOnUI.Execute("Keine neuen Daten vorhanden oder Gerät nicht freigegeben.");
	                    } else {
	                    	this.ShowMessageOnUI.Execute(syncService.ErrorMessage);
	                    }
	                }
  				} else {
                	this.ShowMessageOnUI.Execute(syncService.ErrorMessage);
 				}

    		} else {
                this.ShowMessageOnUI.Execute(syncService.ErrorMessage);
            }

            // Runs after every outcome, so the shown last sync date and connection values are read
            // fresh.
            await this.ReloadData();
            this.ReloadUI.Execute(null);
        }

		/// <summary>
		/// Only acts while the current tenant type is "Demo": it switches to the first tenant in
		/// the list that is not a demo tenant (GetMandants gives the demo database as Unknown) and
		/// does nothing if there is none.
		/// </summary>
		async void SelectMandantIfNeccessary()
		{
            var mandantService = new MandantService();

            if(Settings.MandantType != "Demo") {
            	return;
            }

            var mandants = await mandantService.GetMandants();
            foreach(var mandant in mandants) {
            	if(mandant.Type != Mandant.MandantType.Unknown) {
                	Settings.Instance.SelectMandant(mandant);
                    break;
                }
            }
		}

        /// <summary>
        /// Declared with new, so calls through a FormPageModel reference use the base switch. Only
        /// SyncButton is handled here, and its ValueUpdated runs with no null or CanExecute check.
        /// </summary>
        public new void OnPropertySelected(Property prop)
        {
            switch (prop.Type)
            {
                case PropertyType.SyncButton:
                    {
                        prop.ValueUpdated.Execute(null);
                        break;
                    }
            }
        }
    }
}
