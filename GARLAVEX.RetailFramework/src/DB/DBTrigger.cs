/*
 * Builds trigger objects from a trigger configuration and creates each one as a trigger on the
 * configured SQL Server database through SMO. BuildTriggers fills or extends a caller-owned list
 * from the configuration's definitions. CreateTrigger then validates one object, drops any
 * same-named trigger on its table and creates the new one. The trigger runs either Transact-SQL
 * statement text, with each $Comment{...} macro turned into a SQL line comment, or a SQL CLR
 * assembly method. Connection details come from MachineConfig.Current.DatabaseConfig on every
 * call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Configuration.Install;
using GARLAVEX.RetailFramework.Logging;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;

namespace GARLAVEX.RetailFramework.DB
{

    /// <summary>
    /// Holds one trigger definition; its fields are set by BuildTriggers or through the properties,
    /// and are checked only when CreateTrigger runs.
    /// </summary>
    public class DBTrigger
    {
        #region Properties

        private string _name;
        private string _table;
        private TriggerAction _action;
        private string _statement;
        /// <summary>
        /// The assembly, class and entry point are set together from a definition's External block;
        /// when all three are non-empty, CreateTrigger builds a CLR trigger.
        /// </summary>
        private string _assemblyName;
        private string _class;
        private string _entryPoint;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Table
        {
            get { return _table; }
            set { _table = value; }
        }

        public TriggerAction Action
        {
            get { return _action; }
            set { _action = value; }
        }

        public string Statement
        {
            get { return _statement; }
            set { _statement = value; }
        }

        public string AssemblyName
        {
            get { return _assemblyName; }
            set { _assemblyName = value; }
        }

        public string Class
        {
            get { return _class; }
            set { _class = value; }
        }

        public string EntryPoint
        {
            get { return _entryPoint; }
            set { _entryPoint = value; }
        }

        #endregion

        /// <summary>
        /// Replaces the caller's list rather than merging into it.
        /// </summary>
        public static void BuildTriggers(ref List<DBTrigger> dbTriggers, TriggerConfiguration triggerConfiguration)
        {
            BuildTriggers(ref dbTriggers, triggerConfiguration, false);
        }

        /// <summary>
        /// Takes the list by ref because it may set it to null or to a new list that the caller
        /// then sees.
        /// </summary>
        public static void BuildTriggers(ref List<DBTrigger> dbTriggers, TriggerConfiguration triggerConfiguration, bool fMergeTriggers)
        {
            // When not merging, the old list is discarded, so a configuration that is null or has
            // no triggers leaves the caller with null rather than an empty list.
            if (!fMergeTriggers)
            {
                // Flush the current triggers.
                dbTriggers = null;
            }

            if (triggerConfiguration != null)
            {
                if (triggerConfiguration.Triggers != null && triggerConfiguration.Triggers.Length > 0)
                {
                    if (dbTriggers == null)
                    {
                        dbTriggers = new List<DBTrigger>();
                    }

                    foreach (TriggerDefinition triggerDefinition in triggerConfiguration.Triggers)
                    {
                        DBTrigger trigger = null;
                        // Null entries in the definition array are skipped, so the list can be
                        // shorter than the array.
                        if (triggerDefinition != null)
                        {
                            trigger = new DBTrigger(triggerDefinition.Name);
                            trigger.Statement = triggerDefinition.Statement;
                            trigger.Table = triggerDefinition.Table;
                            trigger.Action = triggerDefinition.Action;
                            // Without an External block the three CLR fields stay null, and the
                            // trigger can only be built from Statement.
                            if (triggerDefinition.External != null)
                            {
                                trigger._assemblyName = triggerDefinition.External.Assembly;
                                trigger._class = triggerDefinition.External.Class;
                                trigger._entryPoint = triggerDefinition.External.EntryPoint;
                            }

                            dbTriggers.Add(trigger);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes any Macros in the Trigger Statement ala Comments.
        /// </summary>
        /// <param name="trigger">The trigger statement.</param>
        private string RemoveMacros(string trigger)
        {
            if (trigger == null)
            {
                return null;
            }

            // Only the first $ is handled here; text after the macro's closing brace is passed
            // back into this method so later macros are expanded in turn.
            StringBuilder sb = new StringBuilder();
            int mgroStart = trigger.IndexOf("$");
            if (mgroStart >= 0)
            {
                // The brace search starts at the $, so the macro name is everything between the $
                // and the first { after it.
                int mgroLeftParenIdx = trigger.IndexOf("{", mgroStart);
                if (mgroLeftParenIdx < 0)
                {
                    Logger.LogError(LogCategory.DB, "DBTrigger.RemoveMacros", "Failed to find Left Paren after Macro Name in Trigger {0}!", this.Name);
                    // This is an error, return null.
                    return null;
                }

                // For "${x}" the count is 0, so the name is null and the macro is logged as
                // unhandled.
                int count = mgroLeftParenIdx - mgroStart - 1;
                string sMacroName = (count > 0) ? trigger.Substring(mgroStart + 1, count) : null;

                // The value ends at the first } after the {, so a value cannot itself contain }.
                int mgroRightParenIdx = trigger.IndexOf("}", mgroLeftParenIdx);
                if (mgroRightParenIdx < 0)
                {
                    Logger.LogError(LogCategory.DB, "DBTrigger.RemoveMacros", "Failed to find Right Paren after Macro Name {0} in Trigger {1}!", sMacroName, this.Name);
                    // This is an error, return null.
                    return null;
                }

                count = mgroRightParenIdx - mgroLeftParenIdx - 1;
                string sMacroVal = (count > 0) ? trigger.Substring(mgroLeftParenIdx + 1, count) : null;

                // Flip through the defined macros.
                if (sMacroName == "Comment")
                {
                    // Example: "UPDATE t $Comment{audit} SET a=1" gives "UPDATE t ", then " --
                    // audit" and a line break, then " SET a=1"; the line break keeps the rest of
                    // the statement from being commented out.
                    string sLeft = trigger.Substring(0, mgroStart);
                    sb.Append(sLeft);
                    string sComment = String.Format(" -- {0}", sMacroVal);
                    sb.AppendLine(sComment);

                    // When } is the last character the count is 0, the remainder is null, and the
                    // recursive call returns null, so nothing more is appended.
                    count = trigger.Length - mgroRightParenIdx - 1;
                    string sRight = (count > 0) ? trigger.Substring(mgroRightParenIdx + 1, count) : null;
                    string sMore = RemoveMacros(sRight);
                    if (sMore != null)
                        sb.Append(sMore);
                }
                else
                {
                    Logger.LogError(LogCategory.DB, "DBTrigger.RemoveMacros", "Unhandled Trigger Macro {0} for {1}!", sMacroName, this.Name);
                    sb.Append(trigger);
                }
            }
            else
            {
                // Text without a $ is returned unchanged.
                sb.Append(trigger);
            }

            return sb.ToString();
        }

        public void CreateTrigger()
        {
            // Validation runs before any connection is opened, so a bad definition throws without
            // touching the server.
            VerifyTriggerValues();

            // Create connection from config data
            SqlConnectionInfo conInfo = new SqlConnectionInfo();
            // The application and workstation names identify this connection to SQL Server.
            conInfo.ApplicationName = "BeldaVex RMS Connector Admin";
            conInfo.DatabaseName = MachineConfig.Current.DatabaseConfig.Database;
            conInfo.ServerName = MachineConfig.Current.DatabaseConfig.Server;
            conInfo.UserName = MachineConfig.Current.DatabaseConfig.Username;
            conInfo.Password = MachineConfig.Current.DatabaseConfig.Password;
            conInfo.WorkstationId = Environment.MachineName;

            ServerConnection dbConn = new ServerConnection(conInfo);
            Server dbServer = new Server(dbConn);

            // Drop the previously defined trigger with the same name.
            if (dbServer.Databases[MachineConfig.Current.DatabaseConfig.Database].Tables[this.Table].Triggers.Contains(this.Name))
            {
                // An existing trigger with the same name is dropped first so that Create does not
                // fail on a name clash; the database and table are looked up by name again on each
                // access.
                dbServer.Databases[MachineConfig.Current.DatabaseConfig.Database].Tables[this.Table].Triggers[this.Name].Drop();
            }

            // Create Trigger Object
            Trigger trigger = new Trigger();
            trigger.Name = Name;
            trigger.Parent = dbServer.Databases[MachineConfig.Current.DatabaseConfig.Database].Tables[this.Table];
            // With TextMode off, SMO generates the trigger header from the properties set below,
            // and TextBody holds only the body.
            trigger.TextMode = false; // Advanced Mode

            // Action is tested as flags, so Insert combined with Update sets both events on one
            // trigger.
            if ((Action & TriggerAction.Insert) == TriggerAction.Insert)
            {
                trigger.Insert = true;
            }
            if ((Action & TriggerAction.Update) == TriggerAction.Update)
            {
                trigger.Update = true;
            }
            if ((Action & TriggerAction.Delete) == TriggerAction.Delete)
            {
                trigger.Delete = true;
            }
            // Non-empty assembly, class and entry point together select the CLR path, and any
            // Statement is then ignored.
            if (!String.IsNullOrEmpty(this.AssemblyName) && !String.IsNullOrEmpty(this.Class) && !String.IsNullOrEmpty(this.EntryPoint))
            {
                trigger.ImplementationType = ImplementationType.SqlClr;
                trigger.AssemblyName = this.AssemblyName;
                trigger.ClassName = this.Class;
                trigger.MethodName = this.EntryPoint;
            }
            else
            {
                trigger.ImplementationType = ImplementationType.TransactSql;
                // The body is the statement after macro expansion.
                trigger.TextBody = RemoveMacros(this.Statement);
            }

            // Create the trigger on the server
            trigger.Create();
        }

        /// <summary>
        /// Checks the rules in order, logging and throwing a VSFException on the first one that
        /// fails.
        /// </summary>
        private void VerifyTriggerValues()
        {
            if(String.IsNullOrEmpty(Name))
            {
                string msg = "Trigger name is required.";
                Logger.LogError(LogCategory.DB, "DBTrigger.VerifyTriggerValues", msg, new object[0]);
                throw new VSFException(VSFLayer.Platform, msg);
            }

            // NotDefined means no event was configured, so the trigger would never fire.
            if (Action == TriggerAction.None)
            {
                string msg = String.Format("Trigger action is required for trigger {0}.", Name);
                Logger.LogError(LogCategory.DB, "DBTrigger.CreateTriggerQuery", msg, new object[0]);
                throw new VSFException(VSFLayer.Platform, msg);
            }

            if (String.IsNullOrEmpty(this.Table))
            {
                string msg = String.Format("Table name required for trigger {0}.", this.Name);
                Logger.LogError(LogCategory.DB, "DBTrigger.CreateTriggerQuery", msg, new object[0]);
                throw new VSFException(VSFLayer.Platform, msg);
            }

            // The CLR fields count only when all three are set; otherwise a statement is required.
            if (String.IsNullOrEmpty(this.AssemblyName) || String.IsNullOrEmpty(this.Class) || String.IsNullOrEmpty(this.EntryPoint))
            {
                if (String.IsNullOrEmpty(this.Statement))
                {
                    string msg = String.Format("Statement or Assembly/Class/EntryPoint required for trigger {0}.", this.Name);
                    Logger.LogError(LogCategory.DB, "DBTrigger.CreateTriggerQuery", msg, new object[0]);
                    throw new VSFException(VSFLayer.Platform, msg);
                }
            }
        }

        /// <summary>
        /// Only the name is set here; BuildTriggers or the property setters fill in the rest before
        /// CreateTrigger is called.
        /// </summary>
        public DBTrigger(string name)
        {
            _name = name;
        }
    }
}
