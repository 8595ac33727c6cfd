// Stand-in for the EPD server: what it starts with when its data folder is empty — three contacts and one EPD
// (made with the project's EpdDocumentContainer) whose responsible person is anna and editor ben.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using VeldaZo;
using VeldaZo.Enums;

namespace EpdServer
{
    /// <summary>
    /// Fill must run after Data's users are loaded, because each authorisation copies an existing
    /// user and First throws on a missing name. Every id comes from state.LastId: starting from 0,
    /// the three contacts get 1, 2 and 3, the EPD gets 4 (LastId is then set to 4), and the two
    /// authorisations get 5 and 6. The owner and the author copy the first two contacts field by
    /// field. The LCA takes every LcaColumn except value 0 and shows only A1A3, C3 and D. Indicator
    /// rows 1 to 25 hold progId × 1.5 in shown columns (GWP 1.5, EE2 37.5) and null elsewhere, with
    /// units from LcaUnits[progId − 1].
    /// </summary>
    internal static class Seed
    {
        /// <summary>
        /// The LCA columns in display order (ColumnOrderKey 0, 1, ...), as in the Excel template.
        /// </summary>
        public static readonly LcaColumn[] LcaColumns = typeof(LcaColumn).GetFields(BindingFlags.Public | BindingFlags.Static)
                                                            .Select(f => (LcaColumn)f.GetValue(null)).Where(c => (int)c != 0).ToArray();

        /// <summary>
        /// The units of the 25 LCA indicators, by LcaRowType (GWP = 1 ... EE2 = 25).
        /// </summary>
        public static readonly string[] LcaUnits = ("kg CO2-Eq.|kg CFC11-Eq.|kg SO2-Eq.|kg PO4-Eq.|kg ethene-Eq.|kg Sb-Eq.|MJ|MJ|MJ|MJ|MJ|MJ|MJ|kg|MJ|MJ|m3"
                                                    + "|kg|kg|kg|kg|kg|kg|MJ|MJ").Split('|');

        public static void Fill(State state)
        {
            state.Contacts.Add(Contact(state, "Sample Insulation Ltd.", "Industriestraße", "12", "70173", "Stuttgart", CountryEnumeration.Germany));
            state.Contacts.Add(Contact(state, "LCA Consult GmbH", "Ringstraße", "3", "1010", "Wien", CountryEnumeration.Austria));
            state.Contacts.Add(Contact(state, "Holzbau AG", "Bahnhofstrasse", "7", "8001", "Zürich", CountryEnumeration.Switzerland));

            DateTime now = DateTime.Now;
            var owner = new DeclarationOwnerPoco { IsFirstDeclarationOwner = true };
            Copy(state.Contacts[0], owner);
            var author = new LegalPersonPoco();
            Copy(state.Contacts[1], author);
            var document = new EpdDocumentPoco
            {
                Epd2LanguageId = state.LastId + 1, LCID = 2057, Culture = "en-GB", Status = EpdStatus.InProcess, DeclarationType = DeclarationType.CoreEpd,
                ProductName = "Wood fibre insulation board", ManufacturerName = owner.Name, DeclarationNumber = "EPD-SIL-20240001-IBA1-EN",
                PcrName = "Insulating materials made of foam plastics", EpdChairmanName = "Dr. Eva Schmidt", EpdPresidentName = "Prof. Karl Hoffmann",
                PcrDate = new DateTime(2023, 11, 1), MasterDocumentDate = new DateTime(2024, 1, 15),
                Owners = { owner }, Authors = { author }, Lca = Lca(now),
            };
            foreach (string name in new[] { "EPDEdit_ProductDescription", "EPDEdit_Application", "EPDEdit_TechnicalData" })
            {
                document.Bookmarks.Add(new TextBookmarkPoco { Name = name, Type = BookmarkType.Text, LastChangedDate = now, Text = "<p>" + name.Substring(8) + " of the wood fibre insulation board.</p>" });
            }

            state.Epds.Add(new EpdRecord { Id = document.Epd2LanguageId });
            state.LastId = document.Epd2LanguageId;
            state.Authorisations.Add(Authorisation(state, document.Epd2LanguageId, "anna", EpdRoleType.ResponsiblePerson));
            state.Authorisations.Add(Authorisation(state, document.Epd2LanguageId, "ben", EpdRoleType.Editor));
            File.WriteAllBytes(Data.FilePath("epds", document.Epd2LanguageId), EpdPackage.Create(document));
        }

        private static LcaPoco Lca(DateTime now)
        {
            var lca = new LcaPoco { Name = "LcaResults", Type = BookmarkType.LCA, LastChangedDate = now, Value = "1", Unit = "m3" };
            for (int i = 0; i < LcaColumns.Length; i++)
            {
                LcaColumn column = LcaColumns[i];
                lca.TableColumns.Add(new LcaColumnDefinitionPoco { Id = i + 1, ProgId = (int)column, Name = column.ToString(), ColumnOrderKey = i, IsVisible = column == LcaColumn.A1A3 || column == LcaColumn.C3 || column == LcaColumn.D });
            }
            // Environmental impact GWP..ADPF, resource use PERE..FW, output flows and waste HWD..EE2.
            foreach (var table in new[] { Tuple.Create(LcaTableType.EnvironmentalImpact, 1, 7), Tuple.Create(LcaTableType.ResourceUse, 8, 17), Tuple.Create(LcaTableType.OutputFlowsAndWasteCategories, 18, 25) })
            {
                var tablePoco = new LcaTablePoco { TableType = table.Item1 };
                for (int progId = table.Item2; progId <= table.Item3; progId++)
                {
                    var rowType = (LcaRowType)progId;
                    tablePoco.Rows.Add(new LcaRowDefinitionPoco { Id = progId, ProgId = progId, RowType = rowType, Parameter = rowType.ToString(), UnitCode = LcaUnits[progId - 1] });
                    tablePoco.Values.AddRange(lca.TableColumns.Select(c => new LcaValuePoco { RowProgId = progId, ColumnProgId = c.ProgId, Value = c.IsVisible ? progId * 1.5 : (double?)null }));
                }
                lca.Tables.Add(tablePoco);
            }
            return lca;
        }

        private static LegalPersonPoco Contact(State state, string name, string street, string houseNumber, string postalCode, string city, CountryEnumeration country)
        {
            return new LegalPersonPoco
            {
                Id = Guid.NewGuid(), ContactInfoId = ++state.LastId, ContactInfoVersion = 1, LastChangedDate = DateTime.Now, Name = name, Street = street, HouseNumber = houseNumber,
                PostalCode = postalCode, City = city, Country = country.ToString(), Email = "info@" + name.Split(' ')[0].ToLowerInvariant() + ".example",
            };
        }

        private static void Copy(LegalPersonPoco contact, LegalPersonPoco person)
        {
            person.Id = contact.Id;
            person.ContactInfoId = contact.ContactInfoId;
            person.ContactInfoVersion = contact.ContactInfoVersion;
            person.LastChangedDate = contact.LastChangedDate;
            person.Name = contact.Name;
            person.Street = contact.Street;
            person.HouseNumber = contact.HouseNumber;
            person.PostalCode = contact.PostalCode;
            person.City = contact.City;
            person.Country = contact.Country;
            person.Email = contact.Email;
        }

        private static EpdAuthorisationListEntryPoco Authorisation(State state, int epdId, string userName, EpdRoleType role)
        {
            User user = Data.Users.First(u => u.Name == userName);
            return new EpdAuthorisationListEntryPoco
            {
                Id = ++state.LastId, Epd2LanguageId = epdId, UserId = user.Id, Email = user.Email, FirstName = user.FirstName, LastName = user.LastName,
                LanguageCode = user.LanguageCode, Gender = user.Gender, EpdRole = role,
            };
        }
    }
}
