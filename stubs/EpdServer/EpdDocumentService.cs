// Stand-in for the EPD server: the document service — the stored document of an EPD, the upload of an EPD
// package (role, lock and conflict checks; changed parts get the server's date) and the LCA Excel template.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Xml;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Lie.Legacy;
using VeldaZo;
using VeldaZo.Enums;
using VeldaZo.Interfaces.Services;
using VeldaZo.Objects;
using VeldaZo.Tools;

namespace EpdServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class EpdDocumentService : IEpdDocumentService
    {
        public EpdDocumentPoco LoadEpdDocument(int epd2LanguageId)
        {
            User user = Data.Authenticate();
            lock (Data.Sync)
            {
                return Data.OpenDocument(user, epd2LanguageId).DeepCopy();
            }
        }

        /// <summary>
        /// A part (bookmark, LCA, owner, author) changed on the server since the uploader's copy (its
        /// LastChangedDate is older than the server's) by another user is a conflict; the program then
        /// loads the server's copy (LoadEpdDocument), and a part it keeps takes the server's date.
        /// Status and inspector are the server's.
        /// </summary>
        public EpdStoreResult StoreEpd(byte[] epdFile)
        {
            User user = Data.Authenticate();
            EpdDocumentContainer container;
            try
            {
                container = EpdDocumentContainer.FromBytes(epdFile);
            }
            catch (Exception e)
            {
                return Result(EpdResultType.InvalidData, "The EPD file can't be read: " + e.Message);
            }
            lock (Data.Sync)
            {
                return EpdPackage.Use(container, c => Store(user, c));
            }
        }

        private static EpdStoreResult Store(User user, EpdDocumentContainer container)
        {
            EpdDocumentPoco local = container.Document;
            if (local == null || Data.State.Epds.All(e => e.Id != local.Epd2LanguageId))
            {
                return Result(EpdResultType.InvalidData, "The EPD file holds no EPD stored on the server.");
            }
            EpdRecord record = Data.Record(local.Epd2LanguageId);
            EpdDocumentPoco server = Data.OpenDocument(user, record.Id);
            if (!Data.CanEdit(user, server))
            {
                return Result(EpdResultType.UserNotAuthorized, "You may not change this EPD.");
            }
            if (record.LockedBy.HasValue && record.LockedBy != user.Id)
            {
                return Result(EpdResultType.LockedByAnotherUser, "The EPD is locked by another user.");
            }

            Dictionary<string, object> localParts = Parts(local), serverParts = Parts(server);
            var changed = new List<string>();
            var conflicts = new List<string>();
            foreach (string key in localParts.Keys.Union(serverParts.Keys))
            {
                object localPart = localParts.ContainsKey(key) ? localParts[key] : null;
                object serverPart = serverParts.ContainsKey(key) ? serverParts[key] : null;
                if (Content(localPart) == Content(serverPart))
                {
                    continue;
                }
                Guid changedBy;
                bool byOther = record.ChangedBy.TryGetValue(key, out changedBy) && changedBy != user.Id;
                (serverPart != null && byOther && Date(localPart) < Date(serverPart) ? conflicts : changed).Add(key);
            }
            local.Status = server.Status;
            local.Inspector = server.Inspector;
            if (conflicts.Any())
            {
                return Result(EpdResultType.Conflicted, "Changed on the server meanwhile: " + string.Join(", ", conflicts));
            }
            if (!changed.Any() && !ConflictVerificator.HasConflictsNonRecursive(local, server))
            {
                return Result(EpdResultType.NoChanges, "The EPD on the server is up to date.");
            }

            DateTime now = DateTime.Now;
            foreach (string key in changed)
            {
                record.ChangedBy[key] = user.Id;
                if (localParts.ContainsKey(key))
                {
                    SetDate(localParts[key], now);
                }
            }
            Data.StorePackage(record.Id, container.ToBytes());
            Data.Save();
            return Result(EpdResultType.Succeeded, changed.Any() ? "Stored: " + string.Join(", ", changed) : "Stored.");
        }

        /// <summary>
        /// An .xls sheet: row 0 the headings, rows 1 to 25 the indicators (LcaRowDefinitionPoco.ProgId),
        /// column 1 "X" for exponential display, from column 2 on the LCA columns in ColumnOrderKey order.
        /// </summary>
        public byte[] LoadLcaExcelTemplate(string languageFlagCode)
        {
            Data.Authenticate();
            bool german = (languageFlagCode ?? string.Empty).StartsWith("de", StringComparison.OrdinalIgnoreCase);
            var workbook = new HSSFWorkbook();
            ISheet sheet = workbook.CreateSheet("Sheet1");
            IRow header = sheet.CreateRow(0);
            header.CreateCell(0).SetCellValue(german ? "Parameter [Einheit]" : "Parameter [unit]");
            header.CreateCell(1).SetCellValue(german ? "Exponentiell (X)" : "Exponential (X)");
            for (int i = 0; i < Seed.LcaColumns.Length; i++)
            {
                header.CreateCell(i + 2).SetCellValue(Seed.LcaColumns[i].ToString());
            }
            for (int progId = 1; progId <= Seed.LcaUnits.Length; progId++)
            {
                IRow row = sheet.CreateRow(progId);
                row.CreateCell(0).SetCellValue(string.Format("{0} [{1}]", (LcaRowType)progId, Seed.LcaUnits[progId - 1]));
                // Every cell exists, so the importer finds column j at index j of the row's cells.
                for (int column = 1; column < Seed.LcaColumns.Length + 2; column++)
                {
                    row.CreateCell(column).SetCellValue(string.Empty);
                }
            }
            using (var stream = new MemoryStream())
            {
                workbook.Write(stream);
                return stream.ToArray();
            }
        }

        private static EpdStoreResult Result(EpdResultType result, string text)
        {
            return new EpdStoreResult { Result = result, ResultText = text };
        }

        private static Dictionary<string, object> Parts(EpdDocumentPoco document)
        {
            var parts = new Dictionary<string, object>();
            if (document.Lca != null)
            {
                parts["LCA"] = document.Lca;
            }
            foreach (BookmarkPoco bookmark in document.Bookmarks ?? new List<BookmarkPoco>())
            {
                parts["Bookmark " + bookmark.Name] = bookmark;
            }
            foreach (DeclarationOwnerPoco owner in document.Owners ?? new List<DeclarationOwnerPoco>())
            {
                parts["Owner " + owner.Id] = owner;
            }
            foreach (LegalPersonPoco author in document.Authors ?? new List<LegalPersonPoco>())
            {
                parts["Author " + author.Id] = author;
            }
            return parts;
        }

        /// <summary>
        /// The part's data as XML without its LastChangedDate.
        /// </summary>
        private static string Content(object part)
        {
            if (part == null)
            {
                return null;
            }
            using (var text = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(text))
                {
                    new DataContractSerializer(part.GetType(), KnownTypesCache.GetKnownTypes(null)).WriteObject(writer, part);
                }
                return Regex.Replace(text.ToString(), "<LastChangedDate[^>]*?(/>|>[^<]*</LastChangedDate>)", string.Empty);
            }
        }

        private static DateTime Date(object part)
        {
            var bookmark = part as BookmarkPoco;
            var person = part as LegalPersonPoco;
            return (bookmark != null ? bookmark.LastChangedDate : person != null ? person.LastChangedDate : null) ?? DateTime.MinValue;
        }

        private static void SetDate(object part, DateTime date)
        {
            var bookmark = part as BookmarkPoco;
            if (bookmark != null)
            {
                bookmark.LastChangedDate = date;
            }
            else
            {
                ((LegalPersonPoco)part).LastChangedDate = date;
            }
        }
    }
}
