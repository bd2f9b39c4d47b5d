/*
 * Drives full program runs and inspects the decrypted DataToPostToServer.xml, deserialized as the
 * consumer or commercial request type. The tests cover how command-line fields, registry system
 * properties and the launch mode fill the request blocks, and how the app id is chosen. They also
 * cover how a phone number is split between landline and mobile fields, how an unreadable
 * generated file is tolerated, and the truncation helpers of ValidationManager.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using TotalCareSetup.RegistrationView;
using Xunit;
using Commercial = TotalCareSetup.Registration.ServerFormCommercial;
using Consumer = TotalCareSetup.Registration.ServerFormConsumer;

namespace TotalCareSetup.Tests
{
    public class RequestTests
    {
        /// <summary>
        /// Building an XmlSerializer is costly, so every consumer test shares this one.
        /// </summary>
        private static readonly XmlSerializer ConsumerRequest = new XmlSerializer(typeof(Consumer.registrationrequest));

        [Fact]
        public void TheConsumerRequestHoldsTheFormTheSystemInfoAndTheOfferAndIsKeptAsSubset()
        {
            string root = Start.NewRoot();
            // MONO_REGISTRY_PATH maps registry keys to folders holding values.xml. This seeds a
            // system property that the run is expected to overwrite with the purchase location.
            string facts = Directory.CreateDirectory(Path.Combine(root, "registry/LocalMachine/software/velvito-calmelix/system properties")).FullName;
            new XElement("values", new XElement("value", new XAttribute("name", "pcseller"), new XAttribute("type", "string"), "-1")).Save(Path.Combine(facts, "values.xml"));

            Start.Run(root, "en_US.UTF-8", "TCSPIL", "eConsumerNotebook", "next", "FirstName=Ann", "LastName=Lee", "Email=ann@example.com",
                "Country=FR", "PurchaseLocation=02", "Usage=999", "PhoneNumber=0123456789012345678", "RegistrationOfferID=OFFER42");

            var request = (Consumer.registrationrequest)ConsumerRequest.Deserialize(new StringReader(Start.Decrypt(root, "DataToPostToServer.xml")));
            Consumer.FoundationBlock foundation = request.payload[0].registration[0].FoundationBlock[0];
            Consumer.CustomBlock custom = request.payload[0].registration[0].CustomBlock[0];
            Assert.Equal("311", request.header[0].source[0].app_id);
            // The country access code 33 follows from Country=FR, not from the en_US locale.
            Assert.Equal(new[] { "Ann", "Lee", "ann@example.com", "FR", "33" },
                new[] { foundation.pers_give_nm, foundation.pers_last_nm, foundation.email_add_nm, foundation.addr_country_cd, foundation.tele_country_access_cd });
            // The 19-digit phone is cut to its first 15 digits: 0123456789012345678 becomes
            // 012345678901234.
            Assert.Equal("012345678901234", foundation.tele_phone_nr);
            Assert.Equal(new[] { "TCS1-0-0-0", "TCS1T0T0T0" }, new[] { foundation.model_id, foundation.prod_serial_id });
            Assert.Equal("002", foundation.segment_nm);
            // Usage=999 lands in segment_nm2 unchanged, while segment_nm is set apart from it to
            // 002.
            Assert.Equal("999", foundation.segment_nm2);
            // A field that was not given is serialized as an empty string, so it reads back as ""
            // rather than null.
            Assert.Equal("", foundation.addr_city_nm);
            Assert.Equal("02", request.payload[0].registration[0].LibraryBlock[0].pur_loc1);
            // The language code comes from the en_US locale, not from the FR country.
            Assert.Equal("en", request.payload[0].registration[0].LibraryBlock[0].lang_code);
            Assert.Equal("OFFER42", custom.ProductOfferSubBlock[0].product_offer_id);
            // The creation time, in MM-dd-yyyy HH:mm:ss form, must fall in the five minutes before
            // this check, which shows it was stamped during the run.
            Assert.InRange(DateTime.ParseExact(foundation.product_create_dt, "MM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture), DateTime.Now.AddMinutes(-5), DateTime.Now);
            Assert.Equal("001", custom.BrandingSubBlock[0].brand);

            // A consumer next run keeps a subset copy under Protected and records its path in the
            // program's registry values as RegistrationSubsetInfo.
            Assert.True(File.Exists(Path.Combine(root, "TotalCareSetup/Protected/RegistrationSubset.xml")));
            Assert.EndsWith("RegistrationSubset.xml", XElement.Load(Path.Combine(root, "registry/LocalMachine/software/velvito-calmelix/totalcaresetup/values.xml"))
                .Elements("value").Single(value => (string)value.Attribute("name") == "RegistrationSubsetInfo").Value);
            // The single seeded value is replaced by 02, the PurchaseLocation that was given.
            Assert.Equal("02", XElement.Load(Path.Combine(facts, "values.xml")).Elements("value").Single().Value);
        }

        [Fact]
        public void AGeneratedFileThatCannotBeReadIsLoggedAndTheRunGoesOn()
        {
            string root = Start.NewRoot();
            Directory.CreateDirectory(Path.Combine(root, "TotalCareSetup/GeneratedFiles"));
            // The plain-text file cannot be decrypted, yet the run must still finish. It writes a
            // fresh request carrying app id 310 for Item14TCSRichText.
            File.WriteAllText(Path.Combine(root, "TotalCareSetup/GeneratedFiles/DataToPostToServer.xml"), "not encrypted");

            Start.Run(root, "en_US.UTF-8", "Item14TCSRichText", "eConsumerNotebook", "later");

            var request = (Consumer.registrationrequest)ConsumerRequest.Deserialize(new StringReader(Start.Decrypt(root, "DataToPostToServer.xml")));
            Assert.Equal("310", request.header[0].source[0].app_id);

            // Deleting the log lets the later check see only the second run's entries.
            File.Delete(Path.Combine(root, "TotalCareSetup/GeneratedFiles/TCSLog.txt"));
            // A corrupt ServerFormConsumer.xml makes deserialization throw. Start.Run still
            // requires exit code 0, and the message must appear in the log.
            File.WriteAllText(Path.Combine(root, "TotalCareSetup/GeneratedFiles/ServerFormConsumer.xml"), "not encrypted");
            Start.Run(root, "en_US.UTF-8", "TCSPIL", "eConsumerNotebook", "later");

            Assert.Contains("Exception caught while deserializing consumer registration.", Start.Read(root, "GeneratedFiles/TCSLog.txt"));
        }

        [Fact]
        public void TheCommercialRequestHoldsTheBusinessFields()
        {
            string root = Start.NewRoot();

            // With no Country given, the business country defaults to US with access code 1. The
            // 12-digit ZipCode is cut to 10 digits.
            Start.Run(root, "en_US.UTF-8", "TCSPIL", "eDesktop", "next", "FirstName=Bob", "CompanyName=Acme", "Industry=02",
                "JobResponsibility=01", "State=CA", "ZipCode=123456789012", "ContactByPostal=Y");

            var request = (Commercial.registrationrequest)new XmlSerializer(typeof(Commercial.registrationrequest)).Deserialize(new StringReader(Start.Decrypt(root, "DataToPostToServer.xml")));
            Commercial.FoundationBlock foundation = request.payload[0].registration[0].FoundationBlock[0];
            Assert.Equal("313", request.header[0].source[0].app_id);
            Assert.Equal(new[] { "Bob", "Acme", "CA", "1234567890", "US", "1" },
                new[] { foundation.pers_give_nm, foundation.company_nm, foundation.state_cd_bus, foundation.zip_postal_cd_bus, foundation.addr_country_cd_bus, foundation.tele_country_access_cd_bus });
            Assert.Equal("02", request.payload[0].registration[0].LibraryBlock[0].ind_of_use);
            Assert.Equal("01", request.payload[0].registration[0].LibraryBlock[0].job_resp);
            // Unlike a consumer run, a commercial run keeps no subset file.
            Assert.False(File.Exists(Path.Combine(root, "TotalCareSetup/Protected/RegistrationSubset.xml")));
            // Only one button was pressed, so the whole log parses as a single element. Its
            // attributes are the given fields under request names, plus type.
            Assert.Equal(new[] { "company_nm", "ind_of_use", "job_resp", "pers_give_nm", "priv_postal_cd", "state_cd_bus", "type", "zip_postal_cd_bus" },
                XElement.Parse(Start.Read(root, "GeneratedFiles/Ceement.log")).Attributes().Select(a => a.Name.LocalName).OrderBy(n => n));
        }

        [Fact]
        public void TheAppIdComesFromTheLaunchModeElseFromTheSavedDataElse310()
        {
            string root = Start.NewRoot();
            string facts = Directory.CreateDirectory(Path.Combine(root, "registry/LocalMachine/software/velvito-calmelix/system properties")).FullName;
            // BornOnDate is seeded with dots between the time parts; every request must carry it
            // with colons instead.
            new XElement("values", new XElement("value", new XAttribute("name", "BornOnDate"), new XAttribute("type", "string"), "03/15/2026 10.30.00")).Save(Path.Combine(facts, "values.xml"));
            string[] appIds = new string[4];
            // The runs share one root, so each run sees the data saved by the ones before it.
            string[][] runs =
            {
                new[] { "Item14TCSRichText", "eConsumerNotebook", "later" },
                new[] { "TCSPIL", "eConsumerNotebook", "later" },
                new[] { "Item14TCSRichText", "eConsumerNotebook", "later" },
                new[] { "Item14TCSRichText", "eConsumerNotebook", "later", "IsReminder=Yes" },
            };
            for (int i = 0; i < runs.Length; i++)
            {
                Start.Run(root, "en_US.UTF-8", runs[i]);
                var request = (Consumer.registrationrequest)ConsumerRequest.Deserialize(new StringReader(Start.Decrypt(root, "DataToPostToServer.xml")));
                appIds[i] = request.header[0].source[0].app_id;
                Assert.Equal("03/15/2026 10:30:00", request.payload[0].registration[0].CustomBlock[0].ExtendedRegistrationSubBlock[0].born_on_dt);
            }
            // Traced: the first Item14TCSRichText run has no saved id and gets 310, and TCSPIL
            // sets 311. The next Item14TCSRichText run reuses the saved 311, and IsReminder=Yes
            // gives 320.
            Assert.Equal(new[] { "310", "311", "311", "320" }, appIds);
        }

        [Fact]
        public void ThePhoneGoesToTheMobileFieldsOrStaysByTheMobileAndContactChoices()
        {
            string[][] runs =
            {
                new[] { "PhoneNumber=5551234", "PhoneIsMobile=Y", "ContactByMobile=Y", "ContactByPhone=Y" },
                new[] { "PhoneNumber=5551234", "PhoneIsMobile=Y", "ContactByMobile=N", "ContactByPhone=Y" },
                new[] { "PhoneNumber=5551234", "PhoneAreaCode=089" },
                new[] { "ContactByPhone=N" },
            };
            // Columns: landline, mobile number, mobile access code, wireless contact choice, phone
            // contact choice. A mobile number moves to the mobile fields with code 1 and the
            // ContactByMobile choice. An area code is prefixed to a landline, giving 0895551234.
            string[][] expected =
            {
                new[] { "", "5551234", "1", "Y", "" },
                new[] { "", "5551234", "1", "N", "" },
                new[] { "0895551234", "", "", "", "" },
                new[] { "", "", "", "", "N" },
            };
            for (int i = 0; i < runs.Length; i++)
            {
                // A fresh root per case keeps a saved form from carrying phone values into the
                // next case.
                string root = Start.NewRoot();
                Start.Run(root, "en_US.UTF-8", new[] { "TCSPIL", "eConsumerDesktop", "next" }.Concat(runs[i]).ToArray());
                var request = (Consumer.registrationrequest)ConsumerRequest.Deserialize(new StringReader(Start.Decrypt(root, "DataToPostToServer.xml")));
                Consumer.FoundationBlock foundation = request.payload[0].registration[0].FoundationBlock[0];
                Assert.Equal(expected[i], new[] { foundation.tele_phone_nr, foundation.mobile_phone_nr, foundation.mobile_country_access_cd, foundation.priv_wireless_device, foundation.priv_phone_cd });
            }
        }

        [Fact]
        public void ValuesAreCutToTheirLengthAndFallBackWhereUnsetOrTooLong()
        {
            // The length may be a string or an int. A longer value is cut ("012345" at 4 gives
            // "0123") and a shorter one is kept.
            Assert.Equal("0123", ValidationManager.ReturnTruncatedString("012345", "4"));
            Assert.Equal("01", ValidationManager.ReturnTruncatedString("01", 4));
            // The fallback replaces a value that is empty or longer than the limit: "FRA" exceeds
            // 2 and "" is empty, while "33" fits 3 and is kept.
            Assert.Equal("ZZ", ValidationManager.ReturnAppropiateString("FRA", 2, "ZZ"));
            Assert.Equal("NULL", ValidationManager.ReturnAppropiateString("", 3, "NULL"));
            Assert.Equal("33", ValidationManager.ReturnAppropiateString("33", 3, "NULL"));
        }
    }
}
