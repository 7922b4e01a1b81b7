/*
 * Keeps app-wide settings in two stores. The last selected mandant and the color mode live in
 * simple CrossSettings key/value preferences, while the suite address, port and last sync time
 * live in the Akavache UserAccount cache. A single lazily created instance holds the current
 * Mandant in memory, and the static properties read and write the persisted values directly.
 * SelectMandant pushes a chosen mandant into both database services, reloads them, then persists
 * its id, name and type. Cache reads fall back to fixed defaults when a key is missing or the read
 * fails.
 */
using Refractored.Xam.Settings;
using Refractored.Xam.Settings.Abstractions;
using Xamarin.Forms;
using ELSA.Services;
using TinyIoC;
using System.Threading.Tasks;
using System;
using System.Reactive.Linq;
using XLabs.Ioc;
using Akavache;
using System.Reactive;

namespace ELSA.Data {
    public class Settings {
        static Settings _instance;

        static ISettings AppSettings {
            get {
                return CrossSettings.Current;
            }
        }

        public Mandant Mandant {
            get;set;
        }

        /// <summary>
        /// Seeds the current mandant from the persisted name and id with type Demo; on first run
        /// the defaults give "Demo" and "demo".
        /// </summary>
        Settings(){
            Mandant = new Mandant (Mandant.MandantType.Demo, MandantName, MandantId);
        }


        public static string MandantType {
            get { return AppSettings.GetValueOrDefault<string>(Constants.LastMandantTypeKey, "Demo" ); }
            set { AppSettings.AddOrUpdateValue<string>(Constants.LastMandantTypeKey, value); }
        }

        public static string MandantId {
            get { return AppSettings.GetValueOrDefault<string> (Constants.LastMandantIdKey, "demo"); }
            set { AppSettings.AddOrUpdateValue<string> (Constants.LastMandantIdKey, value); }
        }

        public static string MandantName {
            get { return AppSettings.GetValueOrDefault<string> (Constants.LastMandantNameKey, "Demo"); }
            set { AppSettings.AddOrUpdateValue<string> (Constants.LastMandantNameKey, value); }
        }
       
        public static bool ColorModeEnabled {
            get { return AppSettings.GetValueOrDefault<bool> ("colormode", true); }
            set { AppSettings.AddOrUpdateValue<bool> ("colormode", value); }
        }

        public Mandant DefaultMandant() {
            return new Mandant (Mandant.MandantType.Demo, "Demo", "demo");
        }

        /// <summary>
        /// Created on first access, so every later caller shares the same object and the Mandant
        /// set by SelectMandant.
        /// </summary>
        public static Settings Instance {
            get {
                if (_instance == null) {
                    _instance = new Settings ();
                }
                return _instance;
            }
        }


        public async void SelectMandant(Mandant m) {
            Mandant = m;

            ELSADatabaseService db = ((App)Application.Current).Database;
            db.Mandant = m;
            db.Reload();

            // Both the App's Database and the IDatabaseService resolved from TinyIoC get the new
            // mandant and reload, so each serves its data.
            ELSADatabaseService db2 = TinyIoCContainer.Current.Resolve<IDatabaseService>() as ELSADatabaseService;
            db2.Mandant = m;
            db2.Reload();
          
            // Persisted after the reloads; the type is stored as the enum name, e.g. "Demo".
            MandantId = m.Id;
            MandantName = m.Name;
            MandantType = m.Type.ToString();
        }

        /// <summary>
        /// GetObject throws when the key was never written, so the fixed fallback address is
        /// returned until SetLastKnowIPAddressSuite stores one.
        /// </summary>
        public async Task<string> LastKnowIPAddressSuite() {
            try {
                return await BlobCache.UserAccount.GetObject<string> (Constants.LastKnowIPAddressSuiteKey);
            } catch {
                return "10.0.0.248";
            }
        }

        public async Task<int> SuiteCommunicationPort() {
            try {
                return await BlobCache.UserAccount.GetObject<int>(Constants.SuiteCommunicationPortKey);
            } catch {            
                return 80;
            }
        }

        /// <summary>
        /// Always returns 0; the result only lets callers await the insert.
        /// </summary>
        public async Task<int> SetLastKnowIPAddressSuite(string ip) {
            await BlobCache.UserAccount.InsertObject (Constants.LastKnowIPAddressSuiteKey, ip);
            return 0;
        }

        public async Task<int> SetSuiteCommunicationPort(int port) {
            await BlobCache.UserAccount.InsertObject (Constants.SuiteCommunicationPortKey, port);
            return 0;
        }

        /// <summary>
        /// default(DateTime), i.e. DateTime.MinValue, means no sync has been recorded yet.
        /// </summary>
        public async Task<DateTime> LastSync() {
            try {
                return await BlobCache.UserAccount.GetObject<DateTime>(Constants.LastSyncDateKey);
            } catch {            
                return default(DateTime);
            }
        }

        /// <summary>
        /// Stores local time from DateTime.Now, which LastSync returns unchanged.
        /// </summary>
        public async void UpdateLastSync() {
            await BlobCache.UserAccount.InsertObject(Constants.LastSyncDateKey, DateTime.Now);
        }
    }
}
