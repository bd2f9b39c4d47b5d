/*
 * Runs one registration step from the command line. It reads the launch mode, the platform and the
 * action from the first three arguments, fills the global settings, and creates the folders and
 * the registry key. It then writes the remaining Field=value arguments into the factory's form and
 * runs the chosen action. The order matters: the settings must be in place before the factory or
 * the log reads them, and the Application must exist before anything hooks its Exit event. The
 * final Shutdown raises Exit, and that is when the queued Ceement events are written.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using TotalCareSetup.Common.Utility;
using TotalCareSetup.Common.Utility.Properties;
using TotalCareSetup.Registration;
using TotalCareSetup.RegistrationView;

namespace TotalCareSetup
{
    // The start: TotalCareSetup.exe <launch mode> <platform> <next|back|later> [Field=value ...]
    //            [IsReminder=Yes] [RegistrationOfferID=id]
    public static class Program
    {
        // The key and IV of the program's data files.
        public static readonly byte[] TripleDesCipherEncoderKey = { 0x18, 0xde, 0xf0, 0xf9, 0x71, 0x21, 0xda, 0xd1, 0xa3, 0x40, 0xa0, 0xc6, 0x4C, 0x89, 0xe2, 0x3e, 0xea, 0xee, 0x94, 0x9d, 0xef, 0xe0, 0x83, 0x16 };
        /// <summary>
        /// Stored in the global settings under their eGlobalVariables keys; the 24 key bytes and 8
        /// IV bytes are sizes Triple DES accepts.
        /// </summary>
        public static readonly byte[] TripleDesCipherEncoderIV = { 0x23, 0xa2, 0x6e, 0x96, 0x1f, 0x4c, 0xf2, 0xb8 };

        public static void Main(string[] args)
        {
            // args[0] and args[1] must match member names exactly, since this Enum.Parse is
            // case-sensitive, e.g. "TCSPIL" and "eDesktop".
            Utils.m_GlobalSettings[Utils.eGlobalVariables.AppLaunchMode] = Enum.Parse(typeof(Utils.eAPPLAUNCHMODES), args[0]);
            Utils.m_GlobalSettings[Utils.eGlobalVariables.AppPlatform] = Enum.Parse(typeof(Utils.ePlatform), args[1]);
            // Defaults to No so that the setting always has a value; an IsReminder argument below
            // overrides it.
            Utils.m_GlobalSettings[Utils.eGlobalVariables.IsReminder] = Utils.eReminder.No;
            Utils.m_GlobalSettings[Utils.eGlobalVariables.TripleDesCipherEncoderKey] = TripleDesCipherEncoderKey;
            Utils.m_GlobalSettings[Utils.eGlobalVariables.TripleDesCipherEncoderIV] = TripleDesCipherEncoderIV;
            // E.g. %ProgramData%\TotalCareSetup\GeneratedFiles becomes
            // C:\ProgramData\TotalCareSetup\GeneratedFiles on a default Windows install.
            Utils.m_GlobalSettings[Utils.eGlobalVariables.GeneratedFileslocation] = Environment.ExpandEnvironmentVariables(Settings.Default.PathGeneratedFiles);
            Utils.m_GlobalSettings[Utils.eGlobalVariables.ApplicationDataDirectoryProtected] = Environment.ExpandEnvironmentVariables(Settings.Default.PathApplicationDataProtected);
            // The Data folder beside the executable, which holds the localized content and
            // ReMapAttributes.xml.
            Utils.m_GlobalSettings[Utils.eGlobalVariables.DataFileslocation] = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            var fields = new ArrayList();
            // Starts at 3 because args[2] is the action, which is read only at the end.
            for (int i = 3; i < args.Length; i++)
            {
                // Splits at the first '=' only, so "FirstName=a=b" gives "FirstName" and "a=b".
                string[] pair = args[i].Split(new[] { '=' }, 2);
                // Names are matched case-sensitively; any other name goes to fields and is applied
                // once the factory exists.
                if (pair[0] == "IsReminder")
                {
                    // E.g. IsReminder=Yes stores eReminder.Yes.
                    Utils.m_GlobalSettings[Utils.eGlobalVariables.IsReminder] = Enum.Parse(typeof(Utils.eReminder), pair[1]);
                }
                else if (pair[0] == "RegistrationOfferID")
                {
                    Utils.m_GlobalSettings[Utils.eGlobalVariables.RegistrationOfferID] = pair[1];
                }
                else
                {
                    fields.Add(pair);
                }
            }

            // What the installer makes: the folders and the program's registry key.
            Directory.CreateDirectory((string)Utils.m_GlobalSettings[Utils.eGlobalVariables.ApplicationDataDirectoryProtected]);
            // The RegData folder is where the ping file is written locally.
            Directory.CreateDirectory(Environment.ExpandEnvironmentVariables(Settings.Default.PathRegData));
            // CreateSubKey opens the key if it already exists, so a repeated run changes nothing;
            // it needs write access to HKEY_LOCAL_MACHINE.
            Registry.LocalMachine.CreateSubKey(Settings.Default.RegKeyHPSetup).Close();

            // The constructor makes this instance Current, which CeementManager needs to hook
            // Exit.
            new Application();
            // The factory is made only after the settings are filled, and its Form is what the
            // field arguments write into.
            RegistrationFactory factory = RegistrationFactory.GetInstance();
            RegistrationForm form = factory.Form;
            foreach (string[] pair in fields)
            {
                // The field name is looked up as a public property of RegistrationForm by
                // reflection, case-sensitively, e.g. City=Paris sets City.
                var field = (FieldType)typeof(RegistrationForm).GetProperty(pair[0]).GetValue(form, null);
                // A null SingleFieldType marks a list field. For a list field the argument is a
                // codified value, and the entry whose CodifiedValue equals it becomes the
                // selection, or null when none does.
                if (field.SingleFieldType != null)
                {
                    field.SingleFieldType.UserEnteredValue = pair[1];
                }
                else
                {
                    field.ListFieldType.UserEnteredValue = new ListFieldTypeUserEnteredValue();
                    field.ListFieldType.UserEnteredValue.KeyValuePair = Array.Find(field.ListFieldType.List, entry => entry.CodifiedValue == pair[1]);
                }
            }
            // An action runs only if the factory allows it; an unknown or refused action leads
            // straight to shutdown.
            if (args[2] == "next" && factory.CanNextExecute())
            {
                factory.Next();
            }
            else if (args[2] == "back" && factory.CanPreviousExecute())
            {
                factory.Previous();
            }
            else if (args[2] == "later" && factory.CanRegistrationLaterExecute())
            {
                factory.RegistrationLater();
            }
            // Raises Exit, so the queued Ceement events are appended before Main returns.
            Application.Current.Shutdown();
        }
    }
}
