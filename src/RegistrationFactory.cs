/*
 * Builds a device registration request from the registration form the user fills in, and saves it,
 * triple-DES encrypted, for later upload. GetInstance creates one shared instance. On construction
 * it copies template XML files into the generated-files folder, decrypts and deserializes either
 * the consumer or the commercial request according to the platform setting, and hooks Finish to
 * application exit. While the page is shown, Next, Previous and RegistrationLater log button
 * clicks with the collected field flags, and Next and RegistrationLater decide whether the upload
 * job runs. On exit, Finish merges the form and per-country system info into the request, saves it
 * in some launch modes, and starts a background transfer job. All state lives in static fields,
 * and the Form getter creates the flag hashtable that the other steps fill and log.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Win32;
using TotalCareSetup.Common.Utility;
using TotalCareSetup.RegistrationView;
using Tcs = TotalCareSetup.Common.Utility;

namespace TotalCareSetup.Registration
{
    /// <summary>
    /// Every field is static, so the singleton and the static request objects together describe one
    /// registration session for the whole process.
    /// </summary>
    public class RegistrationFactory
    {
        /// <summary>
        /// Returns the one shared instance and builds it on the first call. Building it reads
        /// global settings and subscribes to Application.Current.Exit, so the first call must come
        /// after the WPF Application exists and the settings are filled.
        /// </summary>
        public static RegistrationFactory GetInstance()
        {
            if (_Singleton != null)
            {
                return _Singleton;
            }
            _Singleton = new RegistrationFactory();
            return _Singleton;
        }

        /// <summary>
        /// Triple-DES helper that uses the key and IV stored in the global settings. With Encrypt
        /// true, Param is plain text and the cipher text is returned. With Encrypt false, Param is
        /// a file path whose whole content is read as text and decrypted. Any failure, such as a
        /// missing file or setting, is logged and an empty string is returned. Callers that
        /// deserialize that result then get an XmlSerializer exception instead of data.
        /// </summary>
        private string TripleDesCipherEncoder(string Param, bool Encrypt)
        {
            try
            {
                // Both values are cast straight to byte arrays; a wrongly typed setting throws
                // here and ends in the catch below.
                var theIV = (byte[])Utils.m_GlobalSettings[Utils.eGlobalVariables.TripleDesCipherEncoderIV];
                var theKey = (byte[])Utils.m_GlobalSettings[Utils.eGlobalVariables.TripleDesCipherEncoderKey];
                var td = new CTripleDES(theKey, theIV);
                if (Encrypt)
                {
                    return td.Encrypt(Param);
                }
                // In decrypt mode Param is a path, not cipher text.
                var fs = new FileStream(Param, FileMode.Open, FileAccess.Read);
                var sr = new StreamReader(fs);
                string cipherText = sr.ReadToEnd();
                sr.Close();
                return td.Decrypt(cipherText);
            }
            catch (Exception ex)
            {
                CommonLog.AddLogRecord(ex, ex.Message);
            }
            return "";
        }

        /// <summary>
        /// Works like the overload above but takes the key and IV from the caller.
        /// PersistRegistrationData uses it for the subset file. On failure this overload returns
        /// null rather than an empty string.
        /// </summary>
        private string TripleDesCipherEncoder(string Param, bool Encrypt, byte[] newKey, byte[] newIv)
        {
            try
            {
                var td = new CTripleDES(newKey, newIv);
                if (Encrypt)
                {
                    return td.Encrypt(Param);
                }
                var fs = new FileStream(Param, FileMode.Open, FileAccess.Read);
                var sr = new StreamReader(fs);
                string cipherText = sr.ReadToEnd();
                sr.Close();
                return td.Decrypt(cipherText);
            }
            catch (Exception ex)
            {
                CommonLog.AddLogRecord(ex, ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Seeds the generated-files folder with the three encrypted templates that the constructor
        /// and Form read: both server request forms from the data folder, and the registration form
        /// from the localized RegistrationPillar folder. A file is copied only when the destination
        /// is absent, so a RegistrationForm.xml saved by PersistRegistrationData in an earlier run
        /// is kept.
        /// </summary>
        private void CopyRegistrationDataFile()
        {
            string generatedfilespath = (string)Utils.m_GlobalSettings[Utils.eGlobalVariables.GeneratedFileslocation];
            // Creates the folder first so the copies below have a destination.
            if (!Directory.Exists(generatedfilespath))
            {
                Directory.CreateDirectory(generatedfilespath);
            }

            string modisdatapath = (string)Utils.m_GlobalSettings[Utils.eGlobalVariables.DataFileslocation];
            // Each copy has its own try, so one failed copy does not stop the others. Only
            // IOException is caught; any other exception escapes to the constructor.
            try
            {
                // The false overwrite flag and the existence check both keep an existing file in
                // place.
                if (File.Exists(generatedfilespath + @"\ServerFormConsumer.xml") == false)
                    File.Copy(modisdatapath + @"\ServerFormConsumer.xml", generatedfilespath + @"\ServerFormConsumer.xml", false);
            }
            catch (IOException exp)
            {
                CommonLog.AddLogRecord(exp, exp.Message);
                Console.WriteLine(exp.StackTrace);
            }

            try
            {
                if (File.Exists(generatedfilespath + @"\ServerFormCommercial.xml") == false)
                    File.Copy(modisdatapath + @"\ServerFormCommercial.xml", generatedfilespath + @"\ServerFormCommercial.xml", false);
            }
            catch (IOException exp)
            {
                CommonLog.AddLogRecord(exp, exp.Message);
                Console.WriteLine(exp.StackTrace);
            }

            try
            {
                // The form template comes from the locale-specific folder, so on a first run the
                // form copied is the one for the current locale.
                string localeparentfolderpath = Utils.LocalizedContentPath("RegistrationPillar");
                localeparentfolderpath += @"\" + "RegistrationForm.xml";
                if (File.Exists(generatedfilespath + @"\RegistrationForm.xml") == false)
                    File.Copy(localeparentfolderpath, generatedfilespath + @"\RegistrationForm.xml", false);
            }
            catch (IOException exp)
            {
                CommonLog.AddLogRecord(exp, exp.Message);
                Console.WriteLine(exp.StackTrace);
            }
        }

        /// <summary>
        /// Parses a date string with en-US rules after turning every dot into a colon, for example
        /// a time part of 14.30.05 becomes 14:30:05. Dots in the date part are replaced as well.
        /// DateTime.Parse throws on text it cannot read.
        /// </summary>
        private DateTime ConvertDateTime(string dt)
        {
            var myCI = new CultureInfo("en-US");
            DateTime myDT = DateTime.Parse(dt.Replace(".", ":"), myCI);
            return myDT;
        }

        /// <summary>
        /// Rewrites dotted times as colon times without parsing anything. A value with exactly one
        /// space, such as a date followed by 14.30.05, has its second part rewritten to 14:30:05. A
        /// value with no space, or with more than one space (such as a trailing AM/PM part), is
        /// returned unchanged.
        /// </summary>
        private string StandardizeStringDate(string dt)
        {
            string[] array = dt.Split(' ');
            if (array.Length == 2)
            {
                string testUSString = array[0] + " " + array[1].Replace(".", ":");
                return testUSString;
            }
            return dt;
        }

        /// <summary>
        /// Private, so instances come only from GetInstance. It copies the templates, hooks Finish
        /// to application exit, and then loads only the request type that DetectPlatform selects.
        /// The other static request object stays null until its lazy property is read.
        /// </summary>
        private RegistrationFactory()
        {
            CopyRegistrationDataFile();
            // Finish runs when the WPF application exits; that is where the form is turned into a
            // request and saved.
            Application.Current.Exit += Finish;
            // A result of 0 means a consumer platform or any unlisted platform; 1 means one of the
            // three commercial platforms.
            if (DetectPlatform() == 0)
            {
                m_ConsumerRegObj = new ServerFormConsumer.registrationrequest();
                var mySerializer = new XmlSerializer(m_ConsumerRegObj.GetType());
                var lf = (string)Utils.m_GlobalSettings[Utils.eGlobalVariables.GeneratedFileslocation];
                lf += @"\ServerFormConsumer.xml";
                // Decrypts the template copied into the generated folder. A failed decrypt returns
                // an empty string, which makes Deserialize throw and lands in the catch below.
                var myReader = new StringReader(TripleDesCipherEncoder(lf, false));
                try
                {
                    m_ConsumerRegObj = (ServerFormConsumer.registrationrequest)mySerializer.Deserialize(myReader);
                }
                catch (Exception ex)
                {
                    CommonLog.AddLogRecord(ex, "Exception caught while deserializing consumer registration.");
                    // Returning early keeps the empty request created above and skips the app id
                    // and born-date steps.
                    return;
                }
                // Reads the request saved by PersistRegistrationData in an earlier run, or null
                // when there is none.
                ServerFormConsumer.registrationrequest ConsumerRegObj = GetDataToPostToServer();
                // The app id is chosen in this order: the value for the launch mode and platform,
                // then the app id saved in the earlier request, then 310. For example, launch mode
                // TCSPIL on eNotebook gives 312, and any saved value is ignored.
                string AppID = GetAppID();
                if (AppID != "")
                {
                    m_ConsumerRegObj.header[0].source[0].app_id = AppID;
                }
                else if (ConsumerRegObj != null && !string.IsNullOrEmpty(ConsumerRegObj.header[0].source[0].app_id))
                {
                    m_ConsumerRegObj.header[0].source[0].app_id = ConsumerRegObj.header[0].source[0].app_id;
                }
                else
                {
                    m_ConsumerRegObj.header[0].source[0].app_id = "310";
                }
                // Restores Utils.BornDate from the earlier saved request. The checks cover both a
                // missing saved file and a missing payload. The string goes through
                // StandardizeStringDate and then ConvertDateTime, so a time written with dots
                // still parses.
                if (ConsumerRegObj != null && ConsumerRegObj.payload != null && ConsumerRegObj.payload[0].registration[0].CustomBlock[0].ExtendedRegistrationSubBlock[0].born_on_dt != "")
                {
                    Utils.BornDate = ConvertDateTime(StandardizeStringDate(ConsumerRegObj.payload[0].registration[0].CustomBlock[0].ExtendedRegistrationSubBlock[0].born_on_dt));
                }
            }
            else
            {
                // Commercial platforms load ServerFormCommercial.xml in the same way;
                // m_ConsumerRegObj stays null.
                m_CommercialRegObj = new ServerFormCommercial.registrationrequest();
                var mySerializer = new XmlSerializer(m_CommercialRegObj.GetType());
                var lf = (string)Utils.m_GlobalSettings[Utils.eGlobalVariables.GeneratedFileslocation];
                lf += @"\ServerFormCommercial.xml";
                var myReader = new StringReader(TripleDesCipherEncoder(lf, false));
                try
                {
                    m_CommercialRegObj = (ServerFormCommercial.registrationrequest)mySerializer.Deserialize(myReader);
                    // The commercial request always takes its app id from GetAppID, which may be
                    // an empty string. There is no saved-value or 310 fallback as on the consumer
                    // side.
                    m_CommercialRegObj.header[0].source[0].app_id = GetAppID();
                }
                catch (Exception ex)
                {
                    CommonLog.AddLogRecord(ex, "Exception caught while deserializing commercial registration.");
                }
            }
        }

        /// <summary>
        /// Exit handler that turns the form into the request. Reading Form also loads the form and
        /// creates the flag hashtable if nothing read them earlier. Any exception is logged so that
        /// application exit goes on.
        /// </summary>
        private void Finish(object sender, ExitEventArgs e)
        {
            try
            {
                if (ShowPage)
                {
                    var thePlatform = (Utils.ePlatform)Utils.m_GlobalSettings[Utils.eGlobalVariables.AppPlatform];
                    // Same platform split as DetectPlatform: the three commercial platforms fill
                    // the commercial request, and every other platform fills the consumer one.
                    switch (thePlatform)
                    {
                        case Utils.ePlatform.eDesktop:
                        case Utils.ePlatform.eNotebook:
                        case Utils.ePlatform.eNotebookGateway:
                            AddToCommercialObject(Form);
                            break;
                        default:
                            AddToConsumerObject(Form);
                            break;
                    }
                    // Only these three launch modes write RegistrationForm.xml and
                    // DataToPostToServer.xml. In other modes the merged request stays in memory
                    // only.
                    if (Utils.AppLaunchMode.Equals(Utils.eAPPLAUNCHMODES.IFHReminderUI)
                        || Utils.AppLaunchMode.Equals(Utils.eAPPLAUNCHMODES.Item14TCSRichText)
                        || Utils.AppLaunchMode.Equals(Utils.eAPPLAUNCHMODES.TCSPIL))
                    {
                        PersistRegistrationData(Form);
                    }
                    // The confirmation file's folder comes from a setting that may contain
                    // environment variables, which are expanded first.
                    var RegConfirmation = Path.Combine(Environment.ExpandEnvironmentVariables(Tcs.Properties.Settings.Default.PathRegData), "RegConfirmation.xml");
                    // The transfer job starts only when the user pressed Next, which sets
                    // m_SendData, and no RegConfirmation.xml exists yet.
                    if (m_SendData && !File.Exists(RegConfirmation))
                    {
                        try
                        {
                            // Any existing job with the same name is cleaned first. A failure
                            // there is logged, and the job is still started.
                            Locale.CleanBitsJob(Tcs.RegistrationPing.JobName);
                        }
                        catch (Exception ex)
                        {
                            CommonLog.AddLogRecord(ex, "Exception caught while running CleanBitsJob.");
                        }
                        // Server, local file, executable and job name all come from the
                        // RegistrationPing settings.
                        Locale.StartBitsJob(Tcs.RegistrationPing.Server, Tcs.RegistrationPing.FileToCreateLocally, Tcs.RegistrationPing.EXEToRun, Tcs.RegistrationPing.JobName, "");
                    }
                }
            }
            catch (Exception ex)
            {
                CommonLog.AddLogRecord(ex, "Exception caught while finishing registration.");
            }
        }

        /// <summary>
        /// Always returns true; Finish checks it before doing any work.
        /// </summary>
        public bool ShowPage
        {
            get { return true; }
        }

        /// <summary>
        /// Returns a base app id from the platform alone, passed to Locale.GetSystemInfo when a
        /// country is chosen. eNotebook gives 312, eDesktop 313, eNotebookGateway 314,
        /// eConsumerDesktop 310 and eConsumerNotebook 311. An unlisted platform or a failed
        /// settings read gives 310. These match the TCSPIL row of GetAppID.
        /// </summary>
        private int GetBaseAppID()
        {
            try
            {
                var thePlatform = (Utils.ePlatform)Utils.m_GlobalSettings[Utils.eGlobalVariables.AppPlatform];
                switch (thePlatform)
                {
                    case Utils.ePlatform.eNotebook:
                        return 312;
                    case Utils.ePlatform.eDesktop:
                        return 313;
                    case Utils.ePlatform.eNotebookGateway:
                        return 314;
                    case Utils.ePlatform.eConsumerDesktop:
                        return 310;
                    case Utils.ePlatform.eConsumerNotebook:
                        return 311;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                CommonLog.AddLogRecord(e, e.Message);
            }
            return 310;
        }

        /// <summary>
        /// Returns 1 for eDesktop, eNotebook and eNotebookGateway, and 0 for every other platform.
        /// Everywhere in this class, 1 selects the commercial request and 0 the consumer one.
        /// Unlike GetBaseAppID, a failed settings read is not caught here.
        /// </summary>
        private int DetectPlatform()
        {
            var thePlatform = (Utils.ePlatform)Utils.m_GlobalSettings[Utils.eGlobalVariables.AppPlatform];
            switch (thePlatform)
            {
                case Utils.ePlatform.eDesktop:
                case Utils.ePlatform.eNotebook:
                case Utils.ePlatform.eNotebookGateway:
                    return 1;
                case Utils.ePlatform.eConsumerDesktop:
                case Utils.ePlatform.eConsumerNotebook:
                    return 0;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Returns the app id for the launch mode and platform as a string. Each mode group has its
        /// own five-platform table. For example, DeviceDriverInstall on eDesktop gives 321, and
        /// PostSoftPaq on eConsumerNotebook gives 316. Unlisted modes or platforms, and failed
        /// settings reads, give an empty string, which the constructor treats as having no value.
        /// </summary>
        private string GetAppID()
        {
            try
            {
                var theMode = (Utils.eAPPLAUNCHMODES)Utils.m_GlobalSettings[Utils.eGlobalVariables.AppLaunchMode];
                var thePlatform = (Utils.ePlatform)Utils.m_GlobalSettings[Utils.eGlobalVariables.AppPlatform];
                var IsReminder = (Utils.eReminder)Utils.m_GlobalSettings[Utils.eGlobalVariables.IsReminder];
                // Item14TCSRichText uses the table below only when the reminder flag is Yes;
                // otherwise it returns an empty string here. DeviceDriverInstall shares its row
                // but does not depend on the flag.
                if (theMode == Utils.eAPPLAUNCHMODES.Item14TCSRichText && IsReminder != Utils.eReminder.Yes)
                {
                    return "";
                }
                // Each inner switch breaks out for an unlisted platform, so control falls through
                // to the empty-string return.
                switch (theMode)
                {
                    case Utils.eAPPLAUNCHMODES.TCSPIL:
                        switch (thePlatform)
                        {
                            case Utils.ePlatform.eNotebook:
                                return "312";
                            case Utils.ePlatform.eDesktop:
                                return "313";
                            case Utils.ePlatform.eNotebookGateway:
                                return "314";
                            case Utils.ePlatform.eConsumerDesktop:
                                return "310";
                            case Utils.ePlatform.eConsumerNotebook:
                                return "311";
                            default:
                                break;
                        }
                        break;
                    case Utils.eAPPLAUNCHMODES.Item14TCSRichText:
                    case Utils.eAPPLAUNCHMODES.DeviceDriverInstall:
                        switch (thePlatform)
                        {
                            case Utils.ePlatform.eNotebook:
                                return "322";
                            case Utils.ePlatform.eDesktop:
                                return "321";
                            case Utils.ePlatform.eNotebookGateway:
                                return "323";
                            case Utils.ePlatform.eConsumerDesktop:
                                return "319";
                            case Utils.ePlatform.eConsumerNotebook:
                                return "320";
                            default:
                                break;
                        }
                        break;
                    case Utils.eAPPLAUNCHMODES.IFHReminderUI:
                    case Utils.eAPPLAUNCHMODES.PostSoftPaq:
                        switch (thePlatform)
                        {
                            case Utils.ePlatform.eNotebook:
                                return "318";
                            case Utils.ePlatform.eDesktop:
                                return "317";
                            case Utils.ePlatform.eNotebookGateway:
                                return "324";
                            case Utils.ePlatform.eConsumerDesktop:
                                return "315";
                            case Utils.ePlatform.eConsumerNotebook:
                                return "316";
                            default:
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception exp)
            {
                CommonLog.AddLogRecord(exp, "Exception caught while getting the AppID.");
            }
            return "";
        }

        /// <summary>
        /// Fills the Country list of the form. If the deserialized form has no countries, it parses
        /// Locale.GetCountryList as XML: each /CListRoot/Country gives an iso code and a CName
        /// display name, and DefCntr gives the default. The matching entry becomes the preselected
        /// value, and the pairs are sorted with SortCountry. If the list already exists, only the
        /// preselection is moved to Utils.TwoLetterCountryCode, and only when that code differs
        /// from the default.
        /// </summary>
        private void PopulateCountryList()
        {
            if (m_RegForm.Country.ListFieldType.listField.Length == 0)
            {
                string theCountryList = Locale.GetCountryList();
                var aReader = new StringReader(theCountryList);
                var aDoc = new XmlDocument();
                aDoc.Load(aReader);
                XmlNodeList aList = aDoc.SelectNodes("/CListRoot/Country");
                // The array is sized from the node count, so each Country node fills one slot in
                // document order before sorting.
                var aPairs = new KeyValuePair[aList.Count];
                int aCntr = 0;
                // SelectSingleNode returns null when DefCntr is absent, and reading InnerText then
                // throws; the Form getter catches and logs it.
                string theDefCountryValue = aDoc.SelectSingleNode("/CListRoot/DefCntr").InnerText;
                foreach (XmlNode aNode in aList)
                {
                    var aPair = new KeyValuePair();
                    XmlNode theCodifiedValueInnerText = aNode.SelectSingleNode("iso");
                    XmlNode theDisplayNameInnerText = aNode.SelectSingleNode("CName");
                    aPair.codifiedValueField = theCodifiedValueInnerText.InnerText;
                    aPair.displayNameField = theDisplayNameInnerText.InnerText;
                    aPairs[aCntr] = aPair;
                    aCntr++;
                    // The preselection needs an exact, case-sensitive match between iso and
                    // DefCntr; with no match, no user value is set here.
                    if (theCodifiedValueInnerText.InnerText.Equals(theDefCountryValue))
                    {
                        // The preselected pair is a new object holding the same code and name,
                        // separate from the list entry.
                        var aListFieldTypeUserEnteredValue = new ListFieldTypeUserEnteredValue();
                        aListFieldTypeUserEnteredValue.KeyValuePair = new KeyValuePair();
                        aListFieldTypeUserEnteredValue.KeyValuePair.codifiedValueField = theCodifiedValueInnerText.InnerText;
                        aListFieldTypeUserEnteredValue.KeyValuePair.displayNameField = theDisplayNameInnerText.InnerText;
                        m_RegForm.Country.ListFieldType.userEnteredValueField = aListFieldTypeUserEnteredValue;
                    }
                }
                IComparer sortCountry = new SortCountry();
                Array.Sort(aPairs, sortCountry);
                // The list and the default are stored only after the loop completes, so a node
                // missing iso or CName leaves the list empty.
                m_RegForm.Country.ListFieldType.listField = aPairs;
                m_RegForm.Country.ListFieldType.DefaultCodifiedValue = theDefCountryValue;
            }
            else
            {
                // The comparison ignores case, so a default of us and a machine code of US count
                // as equal and nothing changes.
                if (m_RegForm.Country.ListFieldType.defaultCodifiedValueField.ToUpper() != Utils.TwoLetterCountryCode.ToUpper())
                {
                    string cc = Utils.TwoLetterCountryCode.ToUpper();
                    // Finds the first list entry whose code matches the machine's two-letter code,
                    // ignoring case.
                    var kp = Array.Find(m_RegForm.Country.ListFieldType.List, kv =>
                             {
                                 if (kv.codifiedValueField.ToUpper() == cc)
                                 {
                                     return true;
                                 }
                                 return false;
                             });
                    // If the machine's country is not in the list, the earlier preselection is
                    // kept.
                    if (kp != null)
                    {
                        m_RegForm.Country.ListFieldType.userEnteredValueField = new ListFieldTypeUserEnteredValue();
                        m_RegForm.Country.ListFieldType.userEnteredValueField.KeyValuePair = kp;
                    }
                }
            }
        }

        /// <summary>
        /// Loads the encrypted RegistrationForm.xml from the generated folder on the first read. It
        /// also creates the flag hashtable used by the AddTo methods and the button handlers. If
        /// decrypting or deserializing fails, the empty RegistrationForm created first is returned
        /// and the country list is not filled. Later reads return that same object without
        /// retrying.
        /// </summary>
        public RegistrationForm Form
        {
            get
            {
                if (m_RegForm == null)
                {
                    m_RegForm = new RegistrationForm();
                    // The hashtable is created only here, so Form must be read before anything
                    // writes or logs field flags.
                    m_CeementData = new Hashtable();
                    var mySerializer = new XmlSerializer(m_RegForm.GetType());
                    var lf = (string)Utils.m_GlobalSettings[Utils.eGlobalVariables.GeneratedFileslocation];
                    lf += @"\RegistrationForm.xml";
                    var myReader = new StringReader(TripleDesCipherEncoder(lf, false));
                    try
                    {
                        m_RegForm = (RegistrationForm)mySerializer.Deserialize(myReader);
                        // The country list is filled only after a successful load.
                        PopulateCountryList();
                    }
                    catch (Exception ex)
                    {
                        CommonLog.AddLogRecord(ex, "Exception caught while deserializing registration form.");
                    }
                }
                return m_RegForm;
            }
        }

        /// <summary>
        /// Lazy accessor for the consumer request. The constructor normally sets the field already,
        /// so the ConsumerReg.xml fallback runs only when the field is still null. There is no
        /// catch here, so a decrypt or deserialize failure reaches the caller.
        /// </summary>
        private ServerFormConsumer.registrationrequest ConsumerRegObj
        {
            get
            {
                if (m_ConsumerRegObj == null)
                {

                    string theXmlPath = (string)Utils.m_GlobalSettings[Utils.eGlobalVariables.GeneratedFileslocation] + @"\ConsumerReg.xml";
                    m_ConsumerRegObj = new ServerFormConsumer.registrationrequest();
                    var mySerializer = new XmlSerializer(m_ConsumerRegObj.GetType());
                    var myReader = new StringReader(TripleDesCipherEncoder(theXmlPath, false));
                    m_ConsumerRegObj = (ServerFormConsumer.registrationrequest)mySerializer.Deserialize(myReader);
                }
                return m_ConsumerRegObj;
            }
        }

        /// <summary>
        /// Commercial counterpart of ConsumerRegObj; it falls back to CommercialReg.xml, also
        /// without a catch.
        /// </summary>
        private ServerFormCommercial.registrationrequest CommercialRegObj
        {
            get
            {
                if (m_CommercialRegObj == null)
                {
                    string theXmlPath = (string)Utils.m_GlobalSettings[Utils.eGlobalVariables.GeneratedFileslocation] + @"\CommercialReg.xml";
                    m_CommercialRegObj = new ServerFormCommercial.registrationrequest();
                    var mySerializer = new XmlSerializer(m_CommercialRegObj.GetType());
                    var myReader = new StringReader(TripleDesCipherEncoder(theXmlPath, false));
                    m_CommercialRegObj = (ServerFormCommercial.registrationrequest)mySerializer.Deserialize(myReader);
                }
                return m_CommercialRegObj;
            }
        }

        /// <summary>
        /// Builds TCS followed by Utils.TCSVersion, cut to at most len characters. For example,
        /// version 7.2.1 with len 6 gives TCS7.2.
        /// </summary>
        private string TCSRegVersion(int len)
        {
            string regver = "TCS" + Utils.TCSVersion;
            if (regver.Length > len)
            {
                regver = regver.Substring(0, len);
            }
            return regver;
        }

        /// <summary>
        /// Keeps the model id when it is present and within the limit. When it is null, empty or
        /// too long, it is replaced by TCSRegVersion with dots turned into hyphens, so version
        /// 7.2.1 and a limit of 6 give TCS7-2.
        /// </summary>
        private string EnforceLengthModelId(string RegistrationAttribute, int RegistrationLength)
        {
            string stringReturned = RegistrationAttribute;
            if (RegistrationAttribute != null && RegistrationAttribute.Length > RegistrationLength)
            {
                stringReturned = TCSRegVersion(RegistrationLength);
                stringReturned = stringReturned.Replace('.', '-');
            }
            // Null and empty both take the version-based value; for null this also covers the case
            // the length check skips.
            if (string.IsNullOrEmpty(RegistrationAttribute))
            {
                stringReturned = TCSRegVersion(RegistrationLength);
                stringReturned = stringReturned.Replace('.', '-');
            }
            return stringReturned;
        }

        /// <summary>
        /// Same rule as EnforceLengthModelId, but dots become the letter T, so version 7.2.1 and a
        /// limit of 6 give TCS7T2.
        /// </summary>
        private string EnforceLengthSerialId(string RegistrationAttribute, int RegistrationLength)
        {
            string stringReturned = RegistrationAttribute;
            if (RegistrationAttribute != null && RegistrationAttribute.Length > RegistrationLength)
            {
                stringReturned = TCSRegVersion(RegistrationLength);
                stringReturned = stringReturned.Replace('.', 'T');
            }
            if (string.IsNullOrEmpty(RegistrationAttribute))
            {
                stringReturned = TCSRegVersion(RegistrationLength);
                stringReturned = stringReturned.Replace('.', 'T');
            }
            return stringReturned;
        }

        /// <summary>
        /// Same rule applied to a country access code, but the replacement is the bare version
        /// without the TCS prefix, and dots become plus signs. So version 7.2.1 and a limit of 3
        /// give 7+2.
        /// </summary>
        private string EnforceLengthTelecCountryId(string RegistrationAttribute, int RegistrationLength)
        {
            string stringReturned = RegistrationAttribute;
            if (RegistrationAttribute != null && RegistrationAttribute.Length > RegistrationLength)
            {
                string regver = Utils.TCSVersion;
                if (regver.Length > RegistrationLength)
                {
                    regver = regver.Substring(0, RegistrationLength);
                }
                stringReturned = regver;
                stringReturned = stringReturned.Replace('.', '+');
            }
            if (string.IsNullOrEmpty(RegistrationAttribute))
            {
                string regver = Utils.TCSVersion;
                if (regver.Length > RegistrationLength)
                {
                    regver = regver.Substring(0, RegistrationLength);
                }
                stringReturned = regver;
                stringReturned = stringReturned.Replace('.', '+');
            }
            return stringReturned;
        }

        /// <summary>
        /// Loads the request saved by PersistRegistrationData in an earlier run. Returns null when
        /// the file is missing or cannot be deserialized, so the constructor can fall back to other
        /// app id sources.
        /// </summary>
        private ServerFormConsumer.registrationrequest GetDataToPostToServer()
        {
            var theData = new ServerFormConsumer.registrationrequest();
            var mySerializer = new XmlSerializer(theData.GetType());
            var lf = (string)Utils.m_GlobalSettings[Utils.eGlobalVariables.GeneratedFileslocation];
            lf += @"\" + "DataToPostToServer.xml";
            // Returning before decrypting means a first run with no saved file logs nothing.
            if (!File.Exists(lf))
            {
                return null;
            }
            var myReader = new StringReader(TripleDesCipherEncoder(lf, false));
            try
            {
                theData = (ServerFormConsumer.registrationrequest)mySerializer.Deserialize(myReader);
            }
            catch (Exception ex)
            {
                CommonLog.AddLogRecord(ex, "Exception caught while deserializing consumer registration.");
                return null;
            }
            return theData;
        }

        /// <summary>
        /// Copies machine details from the system-info XML into the request loaded by the
        /// constructor, and stamps the creation dates with the current time. XML must deserialize
        /// into the request type of the current platform. The matching static field must already be
        /// set, because it is written directly rather than through the lazy property.
        /// </summary>
        private void MergeSystemInfo(string XML)
        {
            // Switches to en-US only while formatting, because the time separator in the format
            // string follows the current culture; the user's culture is put back straight away.
            // The result is month-day-year with hyphens, followed by a 24-hour time with colons.
            var userCI = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            string CompareDate = string.Format("{0:MM-dd-yyyy HH:mm:ss}", DateTime.Now);
            Thread.CurrentThread.CurrentCulture = userCI;
            if (DetectPlatform() == 0)
            {
                var theData = new ServerFormConsumer.registrationrequest();
                var mySerializer = new XmlSerializer(theData.GetType());
                var myReader = new StringReader(XML);
                theData = (ServerFormConsumer.registrationrequest)mySerializer.Deserialize(myReader);
                // The consumer branch stamps both the product creation date and the offer creation
                // date with the same time.
                m_ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].product_create_dt = CompareDate;
                m_ConsumerRegObj.payload[0].registration[0].CustomBlock[0].ProductOfferSubBlock[0].product_offer_id_creation_date = CompareDate;
                // Model and serial ids that are empty or longer than their RegistrationSettings
                // limits are replaced by the version-based strings from EnforceLengthModelId and
                // EnforceLengthSerialId.
                m_ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].model_id = EnforceLengthModelId(theData.payload[0].registration[0].FoundationBlock[0].model_id, RegistrationSettings.Default.model_id_len);
                m_ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].prod_serial_id = EnforceLengthSerialId(theData.payload[0].registration[0].FoundationBlock[0].prod_serial_id, RegistrationSettings.Default.prod_serial_id_len);
                // The country access code goes through ReturnAppropiateString with the configured
                // length and NULL as the third argument.
                m_ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].tele_country_access_cd = ValidationManager.ReturnAppropiateString(theData.payload[0].registration[0].FoundationBlock[0].tele_country_access_cd, RegistrationSettings.Default.tele_country_access_cd_len, "NULL");
                // The UI locale is remapped for the server. When the mapping gives an empty
                // string, the lang_code from the system-info XML is used instead.
                string mappingvalue = Utils.ReMapAttributeToSendToServer("lang_code", Utils.Locale);
                m_ConsumerRegObj.payload[0].registration[0].LibraryBlock[0].lang_code = mappingvalue.Equals("") ? theData.payload[0].registration[0].LibraryBlock[0].lang_code : mappingvalue;
                m_ConsumerRegObj.payload[0].registration[0].LibraryBlock[0].operating_system = theData.payload[0].registration[0].LibraryBlock[0].operating_system;
                m_ConsumerRegObj.payload[0].registration[0].LibraryBlock[0].operating_system_2 = theData.payload[0].registration[0].LibraryBlock[0].operating_system_2;
                // The born date is stored with colon times, so ConvertDateTime can read it back on
                // the next start.
                m_ConsumerRegObj.payload[0].registration[0].CustomBlock[0].ExtendedRegistrationSubBlock[0].born_on_dt = StandardizeStringDate(theData.payload[0].registration[0].CustomBlock[0].ExtendedRegistrationSubBlock[0].born_on_dt);
                m_ConsumerRegObj.payload[0].registration[0].CustomBlock[0].ExtendedRegistrationSubBlock[0].soft_build = theData.payload[0].registration[0].CustomBlock[0].ExtendedRegistrationSubBlock[0].soft_build;
                m_ConsumerRegObj.payload[0].registration[0].CustomBlock[0].ExtendedRegistrationSubBlock[0].reg_ver = theData.payload[0].registration[0].CustomBlock[0].ExtendedRegistrationSubBlock[0].reg_ver;
                m_ConsumerRegObj.payload[0].registration[0].CustomBlock[0].BrandingSubBlock[0].brand = theData.payload[0].registration[0].CustomBlock[0].BrandingSubBlock[0].brand;
                m_ConsumerRegObj.payload[0].registration[0].CustomBlock[0].BrandingSubBlock[0].product_friendly_name = theData.payload[0].registration[0].CustomBlock[0].BrandingSubBlock[0].product_friendly_name;
            }
            else
            {
                // The commercial branch copies model id, serial id and lang_code as given: no
                // length checks, no locale remap and no offer date.
                var theData = new ServerFormCommercial.registrationrequest();
                var mySerializer = new XmlSerializer(theData.GetType());
                var myReader = new StringReader(XML);
                theData = (ServerFormCommercial.registrationrequest)mySerializer.Deserialize(myReader);
                m_CommercialRegObj.payload[0].registration[0].FoundationBlock[0].product_create_dt = CompareDate;
                m_CommercialRegObj.payload[0].registration[0].FoundationBlock[0].model_id = theData.payload[0].registration[0].FoundationBlock[0].model_id;
                m_CommercialRegObj.payload[0].registration[0].FoundationBlock[0].prod_serial_id = theData.payload[0].registration[0].FoundationBlock[0].prod_serial_id;
                // The commercial request uses the _bus field for the access code, with the same
                // length setting and NULL argument as the consumer side.
                m_CommercialRegObj.payload[0].registration[0].FoundationBlock[0].tele_country_access_cd_bus = ValidationManager.ReturnAppropiateString(theData.payload[0].registration[0].FoundationBlock[0].tele_country_access_cd_bus, RegistrationSettings.Default.tele_country_access_cd_len, "NULL");
                m_CommercialRegObj.payload[0].registration[0].LibraryBlock[0].lang_code = theData.payload[0].registration[0].LibraryBlock[0].lang_code;
                m_CommercialRegObj.payload[0].registration[0].LibraryBlock[0].operating_system = theData.payload[0].registration[0].LibraryBlock[0].operating_system;
                m_CommercialRegObj.payload[0].registration[0].LibraryBlock[0].operating_system_2 = theData.payload[0].registration[0].LibraryBlock[0].operating_system_2;
                m_CommercialRegObj.payload[0].registration[0].CustomBlock[0].ExtendedRegistrationSubBlock[0].born_on_dt = StandardizeStringDate(theData.payload[0].registration[0].CustomBlock[0].ExtendedRegistrationSubBlock[0].born_on_dt);
                m_CommercialRegObj.payload[0].registration[0].CustomBlock[0].ExtendedRegistrationSubBlock[0].soft_build = theData.payload[0].registration[0].CustomBlock[0].ExtendedRegistrationSubBlock[0].soft_build;
                m_CommercialRegObj.payload[0].registration[0].CustomBlock[0].ExtendedRegistrationSubBlock[0].reg_ver = theData.payload[0].registration[0].CustomBlock[0].ExtendedRegistrationSubBlock[0].reg_ver;
                m_CommercialRegObj.payload[0].registration[0].CustomBlock[0].BrandingSubBlock[0].brand = theData.payload[0].registration[0].CustomBlock[0].BrandingSubBlock[0].brand;
                m_CommercialRegObj.payload[0].registration[0].CustomBlock[0].BrandingSubBlock[0].product_friendly_name = theData.payload[0].registration[0].CustomBlock[0].BrandingSubBlock[0].product_friendly_name;
            }
        }

        /// <summary>
        /// Reads the offer id from the global settings. A failed read is logged and gives null,
        /// which PersistRegistrationData skips.
        /// </summary>
        private string GetRegistrationOfferID()
        {
            try
            {
                return (string)Utils.m_GlobalSettings[Utils.eGlobalVariables.RegistrationOfferID];
            }
            catch (Exception e)
            {
                CommonLog.AddLogRecord(e, e.Message);
            }
            return null;
        }

        /// <summary>
        /// Maps Utils.CompanyBrand to the brand code sent to the server. The two listed brands give
        /// 002 and 001; any other value, or a failed read, gives 999.
        /// </summary>
        private string GetCKMBrandValue()
        {
            try
            {
                var brand = Utils.CompanyBrand;
                switch (brand)
                {
                    case Utils.eCompanyBrand.Cyralio:
                        return "002";
                    case Utils.eCompanyBrand.HP:
                        return "001";
                }
            }
            catch (Exception e)
            {
                CommonLog.AddLogRecord(e, e.Message);
            }
            return "999";
        }

        /// <summary>
        /// Saves the form and the server request under the generated folder, both triple-DES
        /// encrypted with the global key. RegistrationForm.xml lets the next start reload the
        /// user's answers. DataToPostToServer.xml is read back by the constructor for its app id
        /// and born date. Consumer platforms also get a reduced subset file. A failure is logged
        /// and stops the remaining steps, except that a subset failure is logged on its own and
        /// does not.
        /// </summary>
        private void PersistRegistrationData(RegistrationForm Form)
        {
            try
            {
                var mySerializer = new XmlSerializer(Form.GetType());
                var lf = (string)Utils.m_GlobalSettings[Utils.eGlobalVariables.GeneratedFileslocation];
                lf += @"\" + "RegistrationForm.xml";
                // FileMode.Create replaces any earlier file.
                var myFileStream = new FileStream(lf, FileMode.Create, FileAccess.Write);
                var fileWriter = new StreamWriter(myFileStream);
                // The form is serialized to a string first because the encryptor takes text, not a
                // stream.
                var stringWriter = new StringWriter(new System.Text.StringBuilder());
                mySerializer.Serialize(stringWriter, Form);
                stringWriter.Flush();
                // The form is encrypted with the global key, the same one the Form getter uses to
                // decrypt it.
                var encrypted = TripleDesCipherEncoder(stringWriter.GetStringBuilder().ToString(), true);
                fileWriter.Write(encrypted);
                fileWriter.Close();
                myFileStream.Close();
                lf = (string)Utils.m_GlobalSettings[Utils.eGlobalVariables.GeneratedFileslocation];
                lf += @"\" + "DataToPostToServer.xml";
                myFileStream = new FileStream(lf, FileMode.Create, FileAccess.Write);
                fileWriter = new StreamWriter(myFileStream);
                var m = new MemoryStream();
                var xtw = new XmlTextWriter(m, System.Text.Encoding.UTF8);
                string theOfferID = GetRegistrationOfferID();
                // Offer id and brand are set just before serializing, so they override what the
                // form merge or the template held.
                if (DetectPlatform() == 0)
                {
                    mySerializer = new XmlSerializer(m_ConsumerRegObj.GetType());
                    if (!string.IsNullOrEmpty(theOfferID))
                    {
                        // A null or empty offer id leaves the template's product_offer_id in
                        // place.
                        m_ConsumerRegObj.payload[0].registration[0].CustomBlock[0].ProductOfferSubBlock[0].product_offer_id = theOfferID;
                    }
                    // The brand always comes from GetCKMBrandValue, replacing whatever
                    // MergeSystemInfo copied from the system info.
                    m_ConsumerRegObj.payload[0].registration[0].CustomBlock[0].BrandingSubBlock[0].brand = GetCKMBrandValue();
                    mySerializer.Serialize(xtw, m_ConsumerRegObj);

                    // begin create RegistrationSubset.xml
                    try
                    {
                        // The subset holds only name, email and country, copied from the consumer
                        // request after the form merge.
                        HPRegistration subset = new HPRegistration();
                        subset.FirstName = m_ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].pers_give_nm;
                        subset.LastName = m_ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].pers_last_nm;
                        subset.Email = m_ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].email_add_nm;
                        subset.Country = m_ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].addr_country_cd;

                        var subsetSerializer = new XmlSerializer(subset.GetType());
                        // The subset goes to the protected application-data folder rather than the
                        // generated folder, and is encrypted with its own key and IV.
                        string regsubsetpath = (string)Utils.m_GlobalSettings[Utils.eGlobalVariables.ApplicationDataDirectoryProtected];
                        regsubsetpath += @"\" + "RegistrationSubset.xml";
                        var regsubsetFilestream = new FileStream(regsubsetpath, FileMode.Create, FileAccess.Write);
                        StreamWriter sw = new StreamWriter(regsubsetFilestream, System.Text.Encoding.UTF8);
                        var ms = new MemoryStream();
                        var xw = new XmlTextWriter(ms, System.Text.Encoding.UTF8);

                        // create xml and serialize subset
                        subsetSerializer.Serialize(xw, subset);
                        // Flushing pushes the XML writer's buffered bytes into the memory stream
                        // before it is rewound and read.
                        xw.Flush();

                        byte[] subsetkey = new byte[24]; // placeholder: 24-byte subset key
                        byte[] subsetiv = new byte[8]; // placeholder: 8-byte subset IV

                        // init subset memorystream
                        ms.Position = 0;
                        // read out subset string
                        var read = new StreamReader(ms);
                        // Uses the overload that takes an explicit key and IV.
                        var encryptedSubset = TripleDesCipherEncoder(read.ReadToEnd(), true, subsetkey, subsetiv);
                        sw.Write(encryptedSubset);
                        sw.Close();
                        regsubsetFilestream.Close();

                        CommonLog.AddLogRecord("RegistrationSubset.xml is generated.");
                        //add registry key regvalueSubsetInfo
                        RegistryKey hpPersonalizationkey = Registry.LocalMachine.OpenSubKey(Tcs.Properties.Settings.Default.RegKeyHPSetup, true);
                        hpPersonalizationkey.SetValue(Tcs.Properties.Settings.Default.RegValueSubsetInfo, regsubsetpath);
                        hpPersonalizationkey.Close();
                        CommonLog.AddLogRecord("Added registry RegValueSubsetInfo value: " + regsubsetpath);
                    }
                    catch (Exception e)
                    {
                        CommonLog.AddLogRecord(e);
                    }
                }
                else
                {
                    // Commercial platforms get only the brand override and no subset file.
                    mySerializer = new XmlSerializer(m_CommercialRegObj.GetType());
                    m_CommercialRegObj.payload[0].registration[0].CustomBlock[0].BrandingSubBlock[0].brand = GetCKMBrandValue();
                    mySerializer.Serialize(xtw, m_CommercialRegObj);
                }
                // Flush and rewind before reading, as for the subset; otherwise the reader would
                // start at the end of the stream and read nothing.
                xtw.Flush();
                m.Flush();
                m.Position = 0;
                var reader = new StreamReader(m);
                // The request was written as UTF-8 by the XmlTextWriter, and is now read back as
                // text and encrypted with the global key.
                encrypted = TripleDesCipherEncoder(reader.ReadToEnd(), true);
                fileWriter.Write(encrypted);
                fileWriter.Close();
                myFileStream.Close();
            }
            catch (Exception ex)
            {
                CommonLog.AddLogRecord(ex, "Exception caught while saving registration data.");
            }
        }

        /// <summary>
        /// Copies each commercial form field into CommercialRegObj unless its value equals the
        /// marker string TCS10092004. List fields fall back to their default when the user value is
        /// the marker. User values record Y under the request field name in m_CeementData, while
        /// most defaults set no flag. Text fields other than email and names are cut by
        /// ReturnTruncatedString to the field's maximum length.
        /// </summary>
        private void AddToCommercialObject(RegistrationForm RegViewObj)
        {
            if (RegViewObj.Address1.SingleFieldType.userEnteredValueField != "TCS10092004")
            {
                // Every write here goes through the lazy CommercialRegObj property, so the request
                // is loaded before the first write.
                CommercialRegObj.payload[0].registration[0].FoundationBlock[0].addr_nm_bus = ValidationManager.ReturnTruncatedString(RegViewObj.Address1.SingleFieldType.UserEnteredValue, RegViewObj.Address1.SingleFieldType.MaxLength);
                m_CeementData["addr_nm_bus"] = "Y";
            }
            if (RegViewObj.Address2.SingleFieldType.userEnteredValueField != "TCS10092004")
            {
                CommercialRegObj.payload[0].registration[0].FoundationBlock[0].addr_nm2_bus = ValidationManager.ReturnTruncatedString(RegViewObj.Address2.SingleFieldType.UserEnteredValue, RegViewObj.Address2.SingleFieldType.MaxLength);
                m_CeementData["addr_nm2_bus"] = "Y";
            }
            if (RegViewObj.City.SingleFieldType.userEnteredValueField != "TCS10092004")
            {
                CommercialRegObj.payload[0].registration[0].FoundationBlock[0].addr_city_nm_bus = ValidationManager.ReturnTruncatedString(RegViewObj.City.SingleFieldType.UserEnteredValue, RegViewObj.City.SingleFieldType.MaxLength);
                m_CeementData["addr_city_nm_bus"] = "Y";
            }
            if (RegViewObj.ContactByEmail.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue != "TCS10092004")
            {
                CommercialRegObj.payload[0].registration[0].FoundationBlock[0].priv_email_cd = RegViewObj.ContactByEmail.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue;
                m_CeementData["priv_email_cd"] = "Y";
            }
            else if (RegViewObj.ContactByEmail.ListFieldType.DefaultCodifiedValue != "TCS10092004")
            {
                // Unlike the phone and postal choices, an email default also records the flag.
                CommercialRegObj.payload[0].registration[0].FoundationBlock[0].priv_email_cd = RegViewObj.ContactByEmail.ListFieldType.DefaultCodifiedValue;
                m_CeementData["priv_email_cd"] = "Y";
            }
            if (RegViewObj.ContactByPhone.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue != "TCS10092004")
            {
                CommercialRegObj.payload[0].registration[0].FoundationBlock[0].priv_phone_cd = RegViewObj.ContactByPhone.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue;
                m_CeementData["priv_phone_cd"] = "Y";
            }
            else if (RegViewObj.ContactByPhone.ListFieldType.DefaultCodifiedValue != "TCS10092004")
            {
                CommercialRegObj.payload[0].registration[0].FoundationBlock[0].priv_phone_cd = RegViewObj.ContactByPhone.ListFieldType.DefaultCodifiedValue;
            }
            if (RegViewObj.Country.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue != "TCS10092004")
            {
                // The country code goes through ReturnAppropiateString with a length of 2 and ZZ
                // as the third argument.
                CommercialRegObj.payload[0].registration[0].FoundationBlock[0].addr_country_cd_bus = ValidationManager.ReturnAppropiateString(RegViewObj.Country.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue, 2, "ZZ");
                int BaseAppID = GetBaseAppID();
                // Choosing a country also fetches system info for its display name and the
                // platform's base app id. CommercialRegObj was read on the line above, so the
                // static field that MergeSystemInfo writes to is set.
                string param = Locale.GetSystemInfo(RegViewObj.Country.ListFieldType.UserEnteredValue.KeyValuePair.DisplayName, BaseAppID);
                MergeSystemInfo(param);
            }
            else if (RegViewObj.Country.ListFieldType.DefualtValue.KeyValuePair.CodifiedValue != "TCS10092004")
            {
                CommercialRegObj.payload[0].registration[0].FoundationBlock[0].addr_country_cd_bus = RegViewObj.Country.ListFieldType.DefualtValue.KeyValuePair.CodifiedValue;
            }
            if (RegViewObj.Email.SingleFieldType.userEnteredValueField != "TCS10092004")
            {
                CommercialRegObj.payload[0].registration[0].FoundationBlock[0].email_add_nm = RegViewObj.Email.SingleFieldType.UserEnteredValue;
                m_CeementData["email_add_nm"] = "Y";
            }
            if (RegViewObj.FirstName.SingleFieldType.userEnteredValueField != "TCS10092004")
            {
                CommercialRegObj.payload[0].registration[0].FoundationBlock[0].pers_give_nm = RegViewObj.FirstName.SingleFieldType.UserEnteredValue;
                m_CeementData["pers_give_nm"] = "Y";
            }
            if (RegViewObj.LastName.SingleFieldType.userEnteredValueField != "TCS10092004")
            {
                CommercialRegObj.payload[0].registration[0].FoundationBlock[0].pers_last_nm = RegViewObj.LastName.SingleFieldType.UserEnteredValue;
                m_CeementData["pers_last_nm"] = "Y";
            }
            if (RegViewObj.CompanyName.SingleFieldType.userEnteredValueField != "TCS10092004")
            {
                CommercialRegObj.payload[0].registration[0].FoundationBlock[0].company_nm = ValidationManager.ReturnTruncatedString(RegViewObj.CompanyName.SingleFieldType.UserEnteredValue, RegViewObj.CompanyName.SingleFieldType.maxLengthField);
                m_CeementData["company_nm"] = "Y";
            }
            if (RegViewObj.PhoneAreaCode.SingleFieldType.userEnteredValueField != "TCS10092004")
            {
                // The area code is stored without a flag, unlike the phone number.
                CommercialRegObj.payload[0].registration[0].FoundationBlock[0].tele_city_cd_bus = ValidationManager.ReturnTruncatedString(RegViewObj.PhoneAreaCode.SingleFieldType.UserEnteredValue, RegViewObj.PhoneAreaCode.SingleFieldType.maxLengthField);
            }
            if (RegViewObj.PhoneNumber.SingleFieldType.userEnteredValueField != "TCS10092004")
            {
                CommercialRegObj.payload[0].registration[0].FoundationBlock[0].tele_phone_nr_bus = ValidationManager.ReturnTruncatedString(RegViewObj.PhoneNumber.SingleFieldType.UserEnteredValue, RegViewObj.PhoneNumber.SingleFieldType.MaxLength);
                m_CeementData["tele_phone_nr_bus"] = "Y";
            }
            // Industry and job responsibility go into LibraryBlock rather than FoundationBlock.
            if (RegViewObj.Industry.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue != "TCS10092004")
            {
                CommercialRegObj.payload[0].registration[0].LibraryBlock[0].ind_of_use = RegViewObj.Industry.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue;
                m_CeementData["ind_of_use"] = "Y";
            }
            else if (RegViewObj.Industry.ListFieldType.DefualtValue.KeyValuePair.CodifiedValue != "TCS10092004")
            {
                CommercialRegObj.payload[0].registration[0].LibraryBlock[0].ind_of_use = RegViewObj.Industry.ListFieldType.DefualtValue.KeyValuePair.CodifiedValue;
            }
            if (RegViewObj.JobResponsibility.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue != "TCS10092004")
            {
                CommercialRegObj.payload[0].registration[0].LibraryBlock[0].job_resp = RegViewObj.JobResponsibility.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue;
                m_CeementData["job_resp"] = "Y";
            }
            else if (RegViewObj.JobResponsibility.ListFieldType.DefualtValue.KeyValuePair.CodifiedValue != "TCS10092004")
            {
                CommercialRegObj.payload[0].registration[0].LibraryBlock[0].job_resp = RegViewObj.JobResponsibility.ListFieldType.DefualtValue.KeyValuePair.CodifiedValue;
            }
            if (RegViewObj.ContactByPostal.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue != "TCS10092004")
            {
                CommercialRegObj.payload[0].registration[0].FoundationBlock[0].priv_postal_cd = RegViewObj.ContactByPostal.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue;
                m_CeementData["priv_postal_cd"] = "Y";
            }
            else if (RegViewObj.ContactByPostal.ListFieldType.DefaultCodifiedValue != "TCS10092004")
            {
                CommercialRegObj.payload[0].registration[0].FoundationBlock[0].priv_postal_cd = RegViewObj.ContactByPostal.ListFieldType.DefaultCodifiedValue;
            }

            // The free-text State field wins when it is visible. StateList is used only when the
            // text field is not visible, and there its default also records a flag.
            if (RegViewObj.State.SingleFieldType.ShowInUI == "Visible")
            {
                if (RegViewObj.State.SingleFieldType.UserEnteredValue != "TCS10092004")
                {
                    CommercialRegObj.payload[0].registration[0].FoundationBlock[0].state_cd_bus = ValidationManager.ReturnTruncatedString(RegViewObj.State.SingleFieldType.userEnteredValueField, RegViewObj.State.SingleFieldType.maxLengthField);
                    m_CeementData["state_cd_bus"] = "Y";
                }
            }

            else if (RegViewObj.StateList.ListFieldType.ShowInUI == "Visible")
            {
                if (RegViewObj.StateList.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue != "TCS10092004")
                {
                    CommercialRegObj.payload[0].registration[0].FoundationBlock[0].state_cd_bus = RegViewObj.StateList.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue;
                    m_CeementData["state_cd_bus"] = "Y";
                }
                else if (RegViewObj.StateList.ListFieldType.DefualtValue.KeyValuePair.CodifiedValue != "TCS10092004")
                {
                    CommercialRegObj.payload[0].registration[0].FoundationBlock[0].state_cd_bus = RegViewObj.StateList.ListFieldType.DefualtValue.KeyValuePair.CodifiedValue;
                    m_CeementData["state_cd_bus"] = "Y";
                }
            }
            // Usage becomes segment_nm; the consumer side also remaps it and fills a second field.
            if (RegViewObj.Usage.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue != "TCS10092004")
            {
                CommercialRegObj.payload[0].registration[0].FoundationBlock[0].segment_nm = RegViewObj.Usage.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue;
                m_CeementData["segment_nm"] = "Y";
            }

            else if (RegViewObj.Usage.ListFieldType.DefualtValue.KeyValuePair.CodifiedValue != "TCS10092004")
            {
                CommercialRegObj.payload[0].registration[0].FoundationBlock[0].segment_nm = RegViewObj.Usage.ListFieldType.DefualtValue.KeyValuePair.CodifiedValue;
            }
            if (RegViewObj.ZipCode.SingleFieldType.userEnteredValueField != "TCS10092004")
            {
                CommercialRegObj.payload[0].registration[0].FoundationBlock[0].zip_postal_cd_bus = ValidationManager.ReturnTruncatedString(RegViewObj.ZipCode.SingleFieldType.UserEnteredValue, RegViewObj.ZipCode.SingleFieldType.maxLengthField);
                m_CeementData["zip_postal_cd_bus"] = "Y";
            }
        }

        /// <summary>
        /// If the pcseller value under the HKLM System Properties key is -1 after trimming, it is
        /// replaced with the consumer purchase location. The key is opened for writing and then
        /// closed. The success log line is written whether or not the value changed, and a missing
        /// key is only logged.
        /// </summary>
        private void UpdateRegistry()
        {
            RegistryKey resultKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Velvito-Calmelix\\System Properties", true);
            if (resultKey != null)
            {
                // The null check covers a missing value before its text is trimmed.
                if ((resultKey.GetValue("pcseller") != null) && ((resultKey.GetValue("pcseller") as string).Trim() == "-1"))
                {
                    resultKey.SetValue("pcseller", ConsumerRegObj.payload[0].registration[0].LibraryBlock[0].pur_loc1);
                }
                resultKey.Close();
                CommonLog.AddLogRecord("Updated pcseller");
            }
            else
            {
                CommonLog.AddLogRecord("not able to set the flag pcseller.");
            }
        }

        /// <summary>
        /// Consumer counterpart of AddToCommercialObject, with the same marker and default rules.
        /// It adds mobile phone handling, an area-code prefix, a purchase location, a second
        /// segment field, and a final block that rewrites the phone and privacy fields from the
        /// mobile and contact choices. The steps run in order, and later ones read values written
        /// earlier, such as tele_phone_nr.
        /// </summary>
        private void AddToConsumerObject(RegistrationForm RegViewObj)
        {
            if (RegViewObj.Address1.SingleFieldType.userEnteredValueField != "TCS10092004")
            {
                ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].addr_nm = ValidationManager.ReturnTruncatedString(RegViewObj.Address1.SingleFieldType.UserEnteredValue, RegViewObj.Address1.SingleFieldType.MaxLength);
                m_CeementData["addr_nm"] = "Y";
            }
            if (RegViewObj.Address2.SingleFieldType.userEnteredValueField != "TCS10092004")
            {
                ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].addr_nm2 = ValidationManager.ReturnTruncatedString(RegViewObj.Address2.SingleFieldType.UserEnteredValue, RegViewObj.Address2.SingleFieldType.MaxLength);
                m_CeementData["addr_nm2"] = "Y";
            }
            if (RegViewObj.City.SingleFieldType.userEnteredValueField != "TCS10092004")
            {
                ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].addr_city_nm = ValidationManager.ReturnTruncatedString(RegViewObj.City.SingleFieldType.UserEnteredValue, RegViewObj.City.SingleFieldType.MaxLength);
                m_CeementData["addr_city_nm"] = "Y";
            }
            if (RegViewObj.ContactByEmail.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue != "TCS10092004")
            {
                ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].priv_email_cd = RegViewObj.ContactByEmail.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue;
                m_CeementData["priv_email_cd"] = "Y";
            }
            else if (RegViewObj.ContactByEmail.ListFieldType.DefaultCodifiedValue != "TCS10092004")
            {
                ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].priv_email_cd = RegViewObj.ContactByEmail.ListFieldType.DefaultCodifiedValue;
            }
            if (RegViewObj.ContactByPhone.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue != "TCS10092004")
            {
                ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].priv_phone_cd = RegViewObj.ContactByPhone.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue;
                m_CeementData["priv_phone_cd"] = "Y";
            }
            else if (RegViewObj.ContactByPhone.ListFieldType.DefaultCodifiedValue != "TCS10092004")
            {
                ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].priv_phone_cd = RegViewObj.ContactByPhone.ListFieldType.DefaultCodifiedValue;
            }
            if (RegViewObj.ContactByPostal.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue != "TCS10092004")
            {
                ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].priv_postal_cd = RegViewObj.ContactByPostal.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue;
                m_CeementData["priv_postal_cd"] = "Y";
            }
            else if (RegViewObj.ContactByPostal.ListFieldType.DefaultCodifiedValue != "TCS10092004")
            {
                ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].priv_postal_cd = RegViewObj.ContactByPostal.ListFieldType.DefaultCodifiedValue;
            }

            // The mobile contact choice counts only when that field exists, is visible and the
            // phone is marked as mobile. A user choice is stored only when a phone number was also
            // entered; the default is stored regardless.
            if ((RegViewObj.ContactByMobile != null) && (RegViewObj.ContactByMobile.ListFieldType.ShowInUI == "Visible") && RegViewObj.PhoneIsMobile.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue == "Y")
            {
                if (RegViewObj.ContactByMobile.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue != "TCS10092004")
                {
                    if (RegViewObj.PhoneNumber.SingleFieldType.userEnteredValueField != "TCS10092004")
                    {
                        ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].priv_wireless_device = RegViewObj.ContactByMobile.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue;
                        m_CeementData["priv_wireless_device"] = "Y";
                    }
                }
                else if (RegViewObj.ContactByMobile.ListFieldType.DefaultCodifiedValue != "TCS10092004")
                {
                    ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].priv_wireless_device = RegViewObj.ContactByMobile.ListFieldType.DefaultCodifiedValue;
                }
            }

            if (RegViewObj.Country.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue != "TCS10092004")
            {
                // As on the commercial side, a chosen country is passed with a length of 2 and ZZ.
                // ConsumerRegObj is read first, so m_ConsumerRegObj is set before MergeSystemInfo
                // writes to it.
                ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].addr_country_cd = ValidationManager.ReturnAppropiateString(RegViewObj.Country.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue, 2, "ZZ");
                int BaseAppID = GetBaseAppID();
                string param = Locale.GetSystemInfo(RegViewObj.Country.ListFieldType.UserEnteredValue.KeyValuePair.DisplayName, BaseAppID);
                MergeSystemInfo(param);
            }
            else if (RegViewObj.Country.ListFieldType.DefualtValue.KeyValuePair.CodifiedValue != "TCS10092004")
            {
                ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].addr_country_cd = RegViewObj.Country.ListFieldType.DefualtValue.KeyValuePair.CodifiedValue;
            }
            if (RegViewObj.Email.SingleFieldType.userEnteredValueField != "TCS10092004")
            {
                ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].email_add_nm = RegViewObj.Email.SingleFieldType.UserEnteredValue;
                m_CeementData["email_add_nm"] = "Y";
            }
            if (RegViewObj.FirstName.SingleFieldType.userEnteredValueField != "TCS10092004")
            {
                ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].pers_give_nm = RegViewObj.FirstName.SingleFieldType.UserEnteredValue;
                m_CeementData["pers_give_nm"] = "Y";
            }
            if (RegViewObj.LastName.SingleFieldType.userEnteredValueField != "TCS10092004")
            {
                ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].pers_last_nm = RegViewObj.LastName.SingleFieldType.UserEnteredValue;
                m_CeementData["pers_last_nm"] = "Y";
            }
            // With a visible area code, the separate city code is cleared, because the area code
            // is prefixed onto the phone number below.
            if (RegViewObj.PhoneAreaCode != null && RegViewObj.PhoneAreaCode.SingleFieldType.userEnteredValueField != "TCS10092004" && RegViewObj.PhoneAreaCode.SingleFieldType.showInUIField != "Collapsed")
            {
                ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].tele_city_cd = "";
            }
            if (RegViewObj.PhoneNumber.SingleFieldType.userEnteredValueField != "TCS10092004")
            {
                if (RegViewObj.PhoneAreaCode != null && RegViewObj.PhoneAreaCode.SingleFieldType.userEnteredValueField != "TCS10092004" && RegViewObj.PhoneAreaCode.SingleFieldType.showInUIField != "Collapsed")
                {
                    // MaxLength is parsed as an integer here, so a non-numeric value throws.
                    int Length = int.Parse(RegViewObj.PhoneNumber.SingleFieldType.MaxLength);
                    // Only the number is truncated; the area code is prepended as entered, so the
                    // stored value can be longer than MaxLength.
                    m_ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].tele_phone_nr = RegViewObj.PhoneAreaCode.SingleFieldType.UserEnteredValue + ValidationManager.ReturnTruncatedString(RegViewObj.PhoneNumber.SingleFieldType.UserEnteredValue, Length);
                }
                else
                {
                    ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].tele_phone_nr = ValidationManager.ReturnTruncatedString(RegViewObj.PhoneNumber.SingleFieldType.UserEnteredValue, RegViewObj.PhoneNumber.SingleFieldType.MaxLength);
                }
                m_CeementData["tele_phone_nr"] = "Y";
            }

            // For a mobile phone, the country access code and the number are copied into the
            // mobile fields now, before the final block may clear tele_phone_nr.
            if ((RegViewObj.PhoneIsMobile != null) && RegViewObj.PhoneIsMobile.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue == "Y")
            {
                m_ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].mobile_country_access_cd = ValidationManager.ReturnAppropiateString(m_ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].tele_country_access_cd, RegistrationSettings.Default.tele_country_access_cd_len, "NULL");
                m_ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].mobile_phone_nr = m_ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].tele_phone_nr;
            }
            // Purchase location is read only when the field is not collapsed.
            if (RegViewObj.PurchaseLocation.ListFieldType.showInUIField != "Collapsed")
            {
                if (RegViewObj.PurchaseLocation.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue != "TCS10092004")
                {
                    ConsumerRegObj.payload[0].registration[0].LibraryBlock[0].pur_loc1 = RegViewObj.PurchaseLocation.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue;
                    m_CeementData["pur_loc1"] = "Y";
                }
                else if (RegViewObj.PurchaseLocation.ListFieldType.DefualtValue.KeyValuePair.CodifiedValue != "TCS10092004")
                {
                    ConsumerRegObj.payload[0].registration[0].LibraryBlock[0].pur_loc1 = RegViewObj.PurchaseLocation.ListFieldType.DefualtValue.KeyValuePair.CodifiedValue;
                }
                // The pcseller registry update runs only for France on a consumer machine whose
                // locale language is en or fr. The language is the part before the first hyphen,
                // so fr-CA counts. It runs after pur_loc1 is set, so it writes the value just
                // chosen.
                if (RegViewObj.Country.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue == "FR" && Utils.IsConsumerMachine && (Utils.Locale.Split('-')[0] == "en" || Utils.Locale.Split('-')[0] == "fr"))
                {
                    UpdateRegistry();
                }
            }
            if (RegViewObj.State.SingleFieldType.ShowInUI == "Visible")
            {
                if (RegViewObj.State.SingleFieldType.userEnteredValueField != "TCS10092004")
                {
                    // Unlike the commercial side, the consumer State check uses the raw field for
                    // both the marker test and the value.
                    ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].state_cd = ValidationManager.ReturnTruncatedString(RegViewObj.State.SingleFieldType.userEnteredValueField, RegViewObj.State.SingleFieldType.maxLengthField);

                    m_CeementData["state_cd"] = "Y";
                }
            }
            else if ((RegViewObj.StateList != null) && (RegViewObj.StateList.ListFieldType.ShowInUI == "Visible"))
            {
                if (RegViewObj.StateList.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue != "TCS10092004")
                {
                    ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].state_cd = RegViewObj.StateList.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue;
                    m_CeementData["state_cd"] = "Y";
                }
                else if (RegViewObj.StateList.ListFieldType.DefualtValue.KeyValuePair.CodifiedValue != "TCS10092004")
                {
                    ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].state_cd = RegViewObj.StateList.ListFieldType.DefualtValue.KeyValuePair.CodifiedValue;
                }
            }
            if (RegViewObj.Usage.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue != "TCS10092004")
            {
                ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].segment_nm = RegViewObj.Usage.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue;
                m_CeementData["segment_nm"] = "Y";
            }
            else if (RegViewObj.Usage.ListFieldType.DefualtValue.KeyValuePair.CodifiedValue != "TCS10092004")
            {
                ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].segment_nm = RegViewObj.Usage.ListFieldType.DefualtValue.KeyValuePair.CodifiedValue;
            }

            // Segment 999 is sent as 002.
            if (ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].segment_nm == "999")
            {
                ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].segment_nm = "002";
            }

            // segment_nm2 is filled from the form again, so it keeps 999 where segment_nm was
            // remapped. It records its flag under the segment_nm key.
            if (RegViewObj.Usage.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue != "TCS10092004")
            {
                ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].segment_nm2 = RegViewObj.Usage.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue;
                m_CeementData["segment_nm"] = "Y";
            }
            else if (RegViewObj.Usage.ListFieldType.DefualtValue.KeyValuePair.CodifiedValue != "TCS10092004")
            {
                ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].segment_nm2 = RegViewObj.Usage.ListFieldType.DefualtValue.KeyValuePair.CodifiedValue;
            }
            // The zip code is truncated to the field's maxLengthField.
            if (RegViewObj.ZipCode.SingleFieldType.userEnteredValueField != "TCS10092004")
            {
                ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].zip_postal_cd = ValidationManager.ReturnTruncatedString(RegViewObj.ZipCode.SingleFieldType.UserEnteredValue, RegViewObj.ZipCode.SingleFieldType.maxLengthField);
                m_CeementData["zip_postal_cd"] = "Y";
            }
            // Final phone rules when a phone number is set and marked mobile: if both the mobile
            // and phone contact choices are Y, the landline fields are cleared and
            // priv_wireless_device becomes Y; otherwise it becomes N and the landline fields are
            // cleared. The mobile number copied earlier stays either way. For a non-mobile phone,
            // the mobile fields are cleared instead.
            if (!String.IsNullOrEmpty(ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].tele_phone_nr))
            {
                if (RegViewObj.PhoneIsMobile.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue == "Y")
                {
                    if (RegViewObj.ContactByMobile.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue == "Y" && RegViewObj.ContactByPhone.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue == "Y")
                    {
                        ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].priv_phone_cd = "";
                        m_ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].tele_phone_nr = "";
                        m_ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].priv_wireless_device = "Y";
                    }
                    else
                    {
                        ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].priv_wireless_device = "N";
                        ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].priv_phone_cd = "";
                        m_ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].tele_phone_nr = "";
                    }
                }
                else
                {
                    m_ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].mobile_phone_nr = "";
                    ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].priv_wireless_device = "";
                }
            }
            else
            {
                // Without a phone number, every number field is cleared and only the privacy codes
                // differ. On a mobile, priv_wireless_device is N when either contact choice is N.
                // On a non-mobile, priv_phone_cd is N when phone contact is N. In all other cases
                // both are empty.
                if (RegViewObj.PhoneIsMobile.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue == "Y")
                {
                    if (RegViewObj.ContactByPhone.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue == "N" || RegViewObj.ContactByMobile.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue == "N")
                    {
                        m_ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].tele_phone_nr = "";
                        m_ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].mobile_phone_nr = "";
                        ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].priv_phone_cd = "";
                        ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].priv_wireless_device = "N";
                    }
                    else
                    {
                        m_ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].tele_phone_nr = "";
                        m_ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].mobile_phone_nr = "";
                        ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].priv_phone_cd = "";
                        ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].priv_wireless_device = "";
                    }
                }
                else
                {
                    if (RegViewObj.ContactByPhone.ListFieldType.UserEnteredValue.KeyValuePair.CodifiedValue == "N")
                    {
                        ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].priv_phone_cd = "N";
                        m_ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].mobile_phone_nr = "";
                        m_ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].tele_phone_nr = "";
                        ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].priv_wireless_device = "";
                    }
                    else
                    {
                        m_ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].tele_phone_nr = "";
                        m_ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].mobile_phone_nr = "";
                        ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].priv_phone_cd = "";
                        ConsumerRegObj.payload[0].registration[0].FoundationBlock[0].priv_wireless_device = "";
                    }
                }
            }
        }

        /// <summary>
        /// Next is always enabled.
        /// </summary>
        public bool CanNextExecute()
        {
            return (true);
        }

        /// <summary>
        /// Marks the registration for upload on exit, then logs the Next click with the field flags
        /// gathered so far.
        /// </summary>
        public void Next()
        {
            m_SendData = true;
            CeementManager.writeElement("RegistrationNext", "button", m_CeementData);
        }

        /// <summary>
        /// Logs the Back click and leaves the upload flag as it was.
        /// </summary>
        public void Previous()
        {
            CeementManager.writeElement("RegistrationBack", "button", m_CeementData);
        }

        /// <summary>
        /// Previous is always enabled.
        /// </summary>
        public bool CanPreviousExecute()
        {
            return (true);
        }

        /// <summary>
        /// Cancels the upload that Finish would start, then logs the click.
        /// </summary>
        public void RegistrationLater()
        {
            m_SendData = false;
            CeementManager.writeElement("RegisterLater", "button", m_CeementData);
        }

        /// <summary>
        /// Register-later is always enabled.
        /// </summary>
        public bool CanRegistrationLaterExecute()
        {
            return (true);
        }

        /// <summary>
        /// Shared instance returned by GetInstance.
        /// </summary>
        private static RegistrationFactory _Singleton;
        /// <summary>
        /// Consumer request. The constructor sets it on consumer platforms, AddToConsumerObject and
        /// MergeSystemInfo fill it, and PersistRegistrationData serializes it.
        /// </summary>
        private static ServerFormConsumer.registrationrequest m_ConsumerRegObj;
        /// <summary>
        /// Commercial request. The constructor sets it on commercial platforms,
        /// AddToCommercialObject and MergeSystemInfo fill it, and PersistRegistrationData
        /// serializes it.
        /// </summary>
        private static ServerFormCommercial.registrationrequest m_CommercialRegObj;
        /// <summary>
        /// The registration form; it stays null until the Form getter first runs.
        /// </summary>
        private static RegistrationForm m_RegForm;
        /// <summary>
        /// Maps request field names to Y for fields taken from user input, and is logged with every
        /// button click. It is created by the Form getter.
        /// </summary>
        private static Hashtable m_CeementData;
        /// <summary>
        /// Set by Next and cleared by RegistrationLater; Finish starts the transfer job only when
        /// it is true.
        /// </summary>
        private static bool m_SendData = false;
    }
}
