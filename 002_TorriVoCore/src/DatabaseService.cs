/*
 * Manages two SQLite databases. One holds verb reference data and is copied from an embedded
 * resource. The other holds user data: practice history, disabled verbs and per-form health. The
 * constructor picks a storage folder and copies the bundled verb database when no copy exists or
 * the copy's user_version is below kBundleVersion. It then opens both connections, ensures every
 * table exists and folds any ExcludedVerbForm table into health rows. The public methods read
 * whole tables into lists, sets or dictionaries, or write single rows. Bulk inserts and history
 * trimming run in transactions, and full resets drop and recreate a table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Maui.Devices;
using SQLite;

namespace TorriVo.Core
{
    public class DatabaseService : IDatabaseService
    {
        public const int kBundleVersion = 200;
        /// <summary>
        /// Connection to the verb reference file; all verb, conjugation and irregularity reads go
        /// through it.
        /// </summary>
        private readonly SQLiteConnection _verbsData;
        /// <summary>
        /// Connection to UserData.sqlite, a separate file, so deleting and recopying Verbs.sqlite
        /// leaves history, health and disabled verbs in place.
        /// </summary>
        private readonly SQLiteConnection _savedData;

        public DatabaseService()
        {
            // Android uses the user profile folder and other platforms the Documents folder; both
            // database files sit side by side there.
            string dir = DeviceInfo.Platform == DevicePlatform.Android
                ? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)
                : Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            string verbsPath = Path.Combine(dir, "Verbs.sqlite");
            
            if (File.Exists(verbsPath))
            {
                // Opened only to read the version, then closed and cleared, because the file may
                // be deleted next; it is reopened below once the right file is in place.
                _verbsData = new SQLiteConnection(verbsPath, true);
                int installedVersion = _verbsData.ExecuteScalar<int>("PRAGMA user_version;");
                _verbsData.Close();
                _verbsData = null;
                // For example, an installed copy at 150 is below 200 and is deleted and recopied,
                // while a copy at 200 or above is kept as is.
                if (installedVersion < kBundleVersion)
                {
                    Dlog.Info($"previously copied version {installedVersion} < {kBundleVersion} bundled version");
                    File.Delete(verbsPath);
                    CopyVerbsDatabase(verbsPath);
                }
            }
            else
                CopyVerbsDatabase(verbsPath);

            // The tables usually already exist in the copied file, in which case CreateTable keeps
            // their rows and only adds what is missing.
            _verbsData = new SQLiteConnection(verbsPath, true);
            _verbsData.CreateTable<Verb>();
            _verbsData.CreateTable<Conjugation>();
            _verbsData.CreateTable<Irregularity>();
            
            _savedData = new SQLiteConnection(Path.Combine(dir, "UserData.sqlite"), true);
            _savedData.CreateTable<HistoryRecord>();
            _savedData.CreateTable<VerbFormHealth>();
            _savedData.CreateTable<DisabledVerb>();

            // Must run after the VerbFormHealth table is created, since the migration inserts into
            // it.
            AttemptMigratingExcludedVerbForms();
        }

        /// <summary>
        /// Streams the embedded resource to destinationPath in 2048-byte chunks; FileMode.Create
        /// truncates any existing file, and the loop ends when Read returns 0 at the end of the
        /// stream.
        /// </summary>
        private void CopyVerbsDatabase(string destinationPath)
        {
            var assembly = Assembly.GetExecutingAssembly();
            const string kResourceName = "TorriVo.Core.Resources.Verbs.sqlite";
            using (var reader = new BinaryReader(assembly.GetManifestResourceStream(kResourceName)))
            using (var writer = new BinaryWriter(new FileStream(destinationPath, FileMode.Create)))
            {
                const int kReaderBytes = 2048;
                byte[] buffer = new byte[kReaderBytes];
                int count;
                while ((count = reader.Read(buffer, 0, kReaderBytes)) > 0)
                    writer.Write(buffer, 0, count);
            }
        }

        /// <summary>
        /// Loads the whole Verb table into memory; an empty table gives an empty list, never null.
        /// </summary>
        public List<Verb> SelectVerbs()
        {
            List<Verb> verbs = new List<Verb>();
            var query = _verbsData.Table<Verb>();
            foreach (var item in query)
            {
                verbs.Add(item);
            }
            return verbs;
        }

        public List<Irregularity> SelectIrregularities()
        {
            List<Irregularity> irregularities = new List<Irregularity>();
            var query = _verbsData.Table<Irregularity>();
            foreach (var item in query)
            {
                irregularities.Add(item);
            }
            return irregularities;
        }

        /// <summary>
        /// The VerbId filter is part of the table query, so only that verb's rows are read; an
        /// unknown id yields an empty list.
        /// </summary>
        public List<Conjugation> ConjugationsForVerb(int verbId)
        {
            List<Conjugation> conjugations = new List<Conjugation>();
            var query = _verbsData.Table<Conjugation>().Where(item => item.VerbId == verbId);
            foreach (var item in query)
            {
                conjugations.Add(item);
            }
            return conjugations;
        }
        
        // History
        
        public List<HistoryRecord> SelectPracticeHistory()
        {
            List<HistoryRecord> history = new List<HistoryRecord>();
            var query = _savedData.Table<HistoryRecord>();
            foreach (var item in query)
                history.Add(item);
            return history;
        }

        /// <summary>
        /// Inserts one record stamped with TimeTools.UtcNow, then trims the table so history stays
        /// bounded.
        /// </summary>
        public void AddPracticeHistoryRecord(int verbFormId, string verbForm, uint oldHealth, uint newHealth)
        {
            HistoryRecord record = new HistoryRecord
            {
                VerbFormId = verbFormId,
                VerbForm = verbForm,
                OldHealth = oldHealth,
                NewHealth = newHealth,
                Timestamp = TimeTools.UtcNow
            };
            
            _savedData.Insert(record);
            Dlog.Info($"ADDED TO HISTORY (health: {oldHealth} to {newHealth})");
            AutocleanHistoryRecords();
        }

        /// <summary>
        /// Trims only once the count passes 330 (300 plus 10%), then cuts back to 300 inside one
        /// transaction. For example, 331 records lose their 31 oldest and 330 lose none. After a
        /// trim, 31 more inserts are needed before the next one.
        /// </summary>
        private void AutocleanHistoryRecords()
        {
            List<HistoryRecord> history = SelectPracticeHistory();
            if (history.Count > 300 * 1.10f)
            {
                int countToDelete = history.Count - 300;
                Dlog.Info($"RUNNING HISTORY AUTOCLEAN");
                _savedData.RunInTransaction(() =>
                {
                    // Removes the first rows the table query returns: it reads them in Id order,
                    // the order they were added in, so these are the oldest.
                    for (int i = 0; i < countToDelete; i++)
                    {
                        var item = history[i];
                        _savedData.Delete(item);
                    }
                });
            }
        }

        /// <summary>
        /// Clears all history by dropping and recreating the table instead of deleting rows one by
        /// one.
        /// </summary>
        public void DeletePracticeHistory()
        {
            _savedData.DropTable<HistoryRecord>();
            _savedData.CreateTable<HistoryRecord>();
        }
        
        // Disabled verbs

        public HashSet<int> SelectDisabledVerbIds()
        {
            // Ids come from the primary key, so the set holds each disabled verb once.
            HashSet<int> verbs = new HashSet<int>();
            var query = _savedData.Table<DisabledVerb>();
            foreach (var item in query)
            {
                verbs.Add(item.Id);
            }
            return verbs;
        }

        /// <summary>
        /// InsertOrReplace means disabling an already disabled verb adds no second row; enabling
        /// deletes by primary key and does nothing if the verb was not disabled.
        /// </summary>
        public void DisableVerb(int verbId, bool disable)
        {
            DisabledVerb item = new DisabledVerb { Id = verbId };
            if (disable)
                _savedData.InsertOrReplace(item);
            else
                _savedData.Delete(item);
        }

        /// <summary>
        /// Adds every id in one transaction; verbs already disabled stay so, and none are
        /// re-enabled.
        /// </summary>
        public void DisableAllVerbs(HashSet<int> verbIds)
        {
            _savedData.RunInTransaction(() =>
            {
                foreach (int verbId in verbIds)
                    _savedData.InsertOrReplace(new DisabledVerb { Id = verbId });
            });
        }

        /// <summary>
        /// Re-enables every verb at once by dropping and recreating the table.
        /// </summary>
        public void EnableAllVerbs()
        {
            _savedData.DropTable<DisabledVerb>();
            _savedData.CreateTable<DisabledVerb>();
        }

        // Verb forms health

        public Dictionary<int, VerbFormHealth> SelectVerbFormsHealth()
        {
            // Keyed by verb form id; forms that have no row are absent from the dictionary, not
            // filled with defaults.
            Dictionary<int, VerbFormHealth> verbFormHealth = new Dictionary<int, VerbFormHealth>();
            var query = _savedData.Table<VerbFormHealth>();
            foreach (var item in query)
            {
                verbFormHealth[item.Id] = item;
            }
            return verbFormHealth;
        }

        /// <summary>
        /// Reads the form's row, or starts from CreateDefault when none exists, and moves Value one
        /// step within kMin to kMax. The row is written only when Value actually changes, so a
        /// refused step leaves the database untouched while the returned object still carries the
        /// new LastChangeUtc. Increases are refused for excluded forms.
        /// </summary>
        public VerbFormHealth ModifyVerbFormHealth(int verbFormId, bool increase)
        {
            VerbFormHealth health = _savedData.Table<VerbFormHealth>().Where(item => item.Id == verbFormId).FirstOrDefault();
            if (health == null)
                health = VerbFormHealth.CreateDefault(verbFormId);
            health.LastChangeUtc = TimeTools.UtcNow;
            if (increase)
            {
                if (health.Value == VerbFormHealth.kExcluded)
                    Dlog.Error("Trying to increase an exluded verb form's health");
                else if (health.Value < VerbFormHealth.kMax)
                {
                    health.Value++;
                    _savedData.InsertOrReplace(health);
                }
                else
                    Dlog.Info("Trying to increase verb form's health that is already at maximum");
            }
            else
            {
                // Practice lowers health to kMin and no further: 0 marks an excluded form.
                if (health.Value > VerbFormHealth.kMin)
                {
                    health.Value--;
                    _savedData.InsertOrReplace(health);
                }
                else
                    Dlog.Error("Trying to decrease verb form's health that is already at minimum");
            }
            Dlog.Info($"MODIFIED VERB FORM HEALTH: {health.Value}");
            return health;
        }

        /// <summary>
        /// Overwrites any existing health row for the form with an excluded one, discarding its
        /// previous value.
        /// </summary>
        public VerbFormHealth ExcludeVerbForm(int verbFormId)
        {
            VerbFormHealth health = VerbFormHealth.CreateExcluded(verbFormId);
            _savedData.InsertOrReplace(health);
            Dlog.Info("EXCLUDED VERB FORM: " + verbFormId);
            return health;
        }

        /// <summary>
        /// Deletes the row by primary key, so the form has no health record again and the next
        /// ModifyVerbFormHealth starts from CreateDefault.
        /// </summary>
        public void RestoreExcludedVerbForm(int verbFormId)
        {
            _savedData.Delete<VerbFormHealth>(verbFormId);
            Dlog.Info("RESTORED VERB FORM: " + verbFormId);
        }

        /// <summary>
        /// Drops every health row, excluded forms included.
        /// </summary>
        public void ResetVerbFormsHealth()
        {
            _savedData.DropTable<VerbFormHealth>();
            _savedData.CreateTable<VerbFormHealth>();
        }

        /// <summary>
        /// Moves ids from the ExcludedVerbForm table into excluded VerbFormHealth rows. Dropping
        /// that table at the end makes every later call return at the existence check.
        /// </summary>
        private void AttemptMigratingExcludedVerbForms()
        {
            if (!TableExists<ExcludedVerbForm>(_savedData))
                return;
            
            // The table already exists at this point, so CreateTable keeps its rows.
            _savedData.CreateTable<ExcludedVerbForm>();
            
            List<VerbFormHealth> newExcluded = new List<VerbFormHealth>();
            var query = _savedData.Table<ExcludedVerbForm>();
            foreach (var item in query)
                newExcluded.Add(VerbFormHealth.CreateExcluded(item.Id));
            _savedData.InsertAll(newExcluded);
            
            _savedData.DropTable<ExcludedVerbForm>();
            Dlog.Info($"MIGRATED EXLUDED VERB FORMS: {newExcluded.Count}");
        }
        
        /// <summary>
        /// Queries sqlite_master for a table named after the type; ExecuteScalar yields null when
        /// no row matches.
        /// </summary>
        private static bool TableExists<T>(SQLiteConnection connection)
        {
            return connection.CreateCommand("SELECT name FROM sqlite_master WHERE type='table' AND name=?", typeof(T).Name).ExecuteScalar<string>() != null;
        }
    }
}
