// Stand-in for the EPD server: the attachment service — files attached to an EPD, kept under their Guid in
// the data folder. Whoever may open the EPD lists and downloads them; editors add them; the uploader and the
// EPD's managers change and delete them. A refused right is a MessageSecurityException fault.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using VeldaZo;
using VeldaZo.Enums;
using VeldaZo.Interfaces.Services;
using VeldaZo.Objects;

namespace EpdServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class EpdAttachmentService : IEpdAttachmentService
    {
        public IList<EpdAttachmentListEntryPoco> GetEpdAttachmentList(int iEpd2LanguageId)
        {
            User user = Data.Authenticate();
            lock (Data.Sync)
            {
                Data.OpenDocument(user, iEpd2LanguageId);
                return Data.State.Attachments.Where(a => a.Entry.Epd2LanguageId == iEpd2LanguageId).Select(a => new EpdAttachmentListEntryPoco
                {
                    Id = a.Entry.Id, Epd2LanguageId = a.Entry.Epd2LanguageId, FileName = a.Entry.FileName, Description = a.Entry.Description, IsPublic = a.Entry.IsPublic,
                    CanDownload = true, CanDelete = MayChange(user, a),
                }).ToList();
            }
        }

        public byte[] DownloadEpdAttachmentFile(Guid id)
        {
            User user = Data.Authenticate();
            lock (Data.Sync)
            {
                AttachmentRecord attachment = Data.State.Attachments.FirstOrDefault(a => a.Entry.Id == id);
                if (attachment == null)
                {
                    throw new FileNotFoundException(string.Format("There is no attachment {0}.", id));
                }
                Data.OpenDocument(user, attachment.Entry.Epd2LanguageId);
                return File.ReadAllBytes(Data.FilePath("attachments", id));
            }
        }

        /// <summary>
        /// A new attachment (an Id unknown here) needs its file; for a known one a null file keeps
        /// the stored file and changes only the entry.
        /// </summary>
        public EpdAttachmentStoreResult StoreEpdAttachment(EpdAttachmentListEntryPoco attachmentPoco, byte[] attachmentFile)
        {
            User user = Data.Authenticate();
            lock (Data.Sync)
            {
                EpdDocumentPoco document = Data.OpenDocument(user, attachmentPoco.Epd2LanguageId);
                AttachmentRecord attachment = Data.State.Attachments.FirstOrDefault(a => a.Entry.Id == attachmentPoco.Id && attachmentPoco.Id != Guid.Empty);
                if (attachment == null)
                {
                    Data.Demand(Data.CanEdit(user, document), "You may not add attachments to this EPD.");
                    if (attachmentFile == null || string.IsNullOrWhiteSpace(attachmentPoco.FileName))
                    {
                        return new EpdAttachmentStoreResult { Result = EpdResultType.InvalidData };
                    }
                    attachment = new AttachmentRecord { Entry = new EpdAttachmentListEntryPoco { Id = Guid.NewGuid(), Epd2LanguageId = document.Epd2LanguageId }, OwnerId = user.Id };
                    Data.State.Attachments.Add(attachment);
                }
                else
                {
                    Data.Demand(attachment.Entry.Epd2LanguageId == document.Epd2LanguageId && MayChange(user, attachment), "You may not change this attachment.");
                }

                attachment.Entry.FileName = attachmentPoco.FileName;
                attachment.Entry.Description = attachmentPoco.Description;
                attachment.Entry.IsPublic = attachmentPoco.IsPublic;
                if (attachmentFile != null)
                {
                    File.WriteAllBytes(Data.FilePath("attachments", attachment.Entry.Id), attachmentFile);
                }
                Data.Save();
                return new EpdAttachmentStoreResult { Result = EpdResultType.Succeeded };
            }
        }

        public EpdResultType DeleteEpdAttachment(Guid id)
        {
            User user = Data.Authenticate();
            lock (Data.Sync)
            {
                AttachmentRecord attachment = Data.State.Attachments.FirstOrDefault(a => a.Entry.Id == id);
                if (attachment == null)
                {
                    return EpdResultType.NotFound;
                }
                Data.OpenDocument(user, attachment.Entry.Epd2LanguageId);
                Data.Demand(MayChange(user, attachment), "You may not delete this attachment.");
                Data.State.Attachments.Remove(attachment);
                File.Delete(Data.FilePath("attachments", id));
                Data.Save();
                return EpdResultType.Succeeded;
            }
        }

        private static bool MayChange(User user, AttachmentRecord attachment)
        {
            return attachment.OwnerId == user.Id || Data.CanManageUsers(user, attachment.Entry.Epd2LanguageId);
        }
    }
}
