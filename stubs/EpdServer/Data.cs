// Stand-in for the EPD server: its data. The users come from users.xml; what the server stores lives in the
// data folder: epds/{Epd2LanguageId}.epd (the EPD packages as uploaded), attachments/{Guid}, logos/{Guid} and
// state.xml (document users, attachment entries, contacts, modification requests, locks) as DataContract XML.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.Xml;
using System.Xml.Linq;
using Talsara.Services;
using VeldaZo;
using VeldaZo.Enums;
using VeldaZo.Tools;

namespace EpdServer
{
    /// <summary>
    /// A user who may log in; Role is the role on the server ("Author", "Inspector", "Administrator").
    /// </summary>
    internal sealed class User
    {
        public Guid Id;
        public string Name, Password, Email, FirstName, LastName, LanguageCode, Role;
        public GenderType Gender;

        public bool IsInspector
        {
            get { return Role == "Inspector"; }
        }

        public bool IsAdministrator
        {
            get { return Role == "Administrator"; }
        }

        public UserPoco ToPoco()
        {
            return new UserPoco { Id = Id, Role = Role, Firstname = FirstName, Lastname = LastName, Gender = Gender };
        }
    }

    [DataContract(Namespace = "")]
    internal sealed class EpdRecord
    {
        [DataMember] public int Id;

        /// <summary>
        /// The user the EPD is with while it is out of its authors' hands (verification, approval).
        /// </summary>
        [DataMember] public Guid? LockedBy;

        /// <summary>
        /// Who stored the last change of each part (see EpdDocumentService.Parts).
        /// </summary>
        [DataMember] public Dictionary<string, Guid> ChangedBy = new Dictionary<string, Guid>();
    }

    [DataContract(Namespace = "")]
    internal sealed class AttachmentRecord
    {
        [DataMember] public EpdAttachmentListEntryPoco Entry;
        [DataMember] public Guid OwnerId;
    }

    [DataContract(Namespace = "")]
    internal sealed class State
    {
        [DataMember] public int LastId;
        [DataMember] public List<EpdRecord> Epds = new List<EpdRecord>();
        [DataMember] public List<EpdAuthorisationListEntryPoco> Authorisations = new List<EpdAuthorisationListEntryPoco>();
        [DataMember] public List<AttachmentRecord> Attachments = new List<AttachmentRecord>();
        [DataMember] public List<LegalPersonPoco> Contacts = new List<LegalPersonPoco>();
        [DataMember] public List<ContactModificationRequestPoco> Requests = new List<ContactModificationRequestPoco>();
    }

    /// <summary>
    /// The server's data; callers hold Sync while they read or change it.
    /// </summary>
    internal static class Data
    {
        public static readonly object Sync = new object();
        private static readonly Dictionary<int, EpdDocumentPoco> documents = new Dictionary<int, EpdDocumentPoco>();

        /// <summary>
        /// Run by every call (Mono's dispatcher runs no parameter inspectors).
        /// </summary>
        public static ClientVersionInspectorAttribute ClientVersionCheck { get; set; }

        public static string Folder { get; private set; }

        public static State State { get; private set; }

        public static List<User> Users { get; private set; }

        private static DataContractSerializer Serializer
        {
            get { return new DataContractSerializer(typeof(State), KnownTypesCache.GetKnownTypes(null)); }
        }

        public static void Open(string folder, string usersFile)
        {
            Folder = folder;
            Users = XDocument.Load(usersFile).Root.Elements("User").Select(e => new User
            {
                Id = Guid.Parse((string)e.Attribute("Id")),
                Name = (string)e.Attribute("Name"),
                Password = (string)e.Attribute("Password"),
                Email = (string)e.Attribute("Email"),
                FirstName = (string)e.Attribute("FirstName"),
                LastName = (string)e.Attribute("LastName"),
                LanguageCode = (string)e.Attribute("LanguageCode"),
                Gender = (GenderType)Enum.Parse(typeof(GenderType), (string)e.Attribute("Gender")),
                Role = (string)e.Attribute("Role"),
            }).ToList();
            foreach (string kind in new[] { "epds", "attachments", "logos" })
            {
                Directory.CreateDirectory(Path.Combine(folder, kind));
            }
            string stateFile = Path.Combine(folder, "state.xml");
            if (File.Exists(stateFile))
            {
                using (XmlReader reader = XmlReader.Create(stateFile))
                {
                    State = (State)Serializer.ReadObject(reader);
                }
            }
            else
            {
                State = new State();
                Seed.Fill(State);
                Save();
            }
        }

        public static void Save()
        {
            using (XmlWriter writer = XmlWriter.Create(Path.Combine(Folder, "state.xml"), new XmlWriterSettings { Indent = true }))
            {
                Serializer.WriteObject(writer, State);
            }
        }

        public static string FilePath(string kind, object key)
        {
            return Path.Combine(Folder, kind, key + (kind == "epds" ? ".epd" : string.Empty));
        }

        public static int NextId()
        {
            return ++State.LastId;
        }

        /// <summary>
        /// The user named in the "user"/"pwd" headers of the call, or null when they name nobody.
        /// A client older than MinimalClientVersion gets InvalidClientVersionException.
        /// </summary>
        public static User FindUser()
        {
            ClientVersionCheck.BeforeCall(OperationContext.Current.IncomingMessageHeaders.Action, null);
            OperationContextCredentials credentials = OperationContextExtensions.ReadCredentialsFromHeader();
            return Users.FirstOrDefault(u => string.Equals(u.Name, credentials.UserName, StringComparison.OrdinalIgnoreCase) && u.Password == credentials.Password);
        }

        public static User Authenticate()
        {
            User user = FindUser();
            Demand(user != null, "Unknown user or wrong password.");
            return user;
        }

        /// <summary>
        /// A refused right reaches the program as a fault whose ExceptionType is "MessageSecurityException".
        /// </summary>
        public static void Demand(bool allowed, string message)
        {
            if (!allowed)
            {
                throw new MessageSecurityException(message);
            }
        }

        public static EpdRoleType RoleOf(int epdId, Guid userId)
        {
            EpdAuthorisationListEntryPoco entry = State.Authorisations.FirstOrDefault(a => a.Epd2LanguageId == epdId && a.UserId == userId);
            return entry == null ? EpdRoleType.None : entry.EpdRole;
        }

        public static bool IsWithInspector(EpdStatus status)
        {
            return status == EpdStatus.ToVerification || status == EpdStatus.InVerification || status == EpdStatus.ToApproval;
        }

        public static bool CanOpen(User user, EpdDocumentPoco document)
        {
            return user.IsAdministrator || RoleOf(document.Epd2LanguageId, user.Id) != EpdRoleType.None || (user.IsInspector && IsWithInspector(document.Status));
        }

        /// <summary>
        /// Editors and above may change an EPD's content; an inspector may while it is being verified.
        /// </summary>
        public static bool CanEdit(User user, EpdDocumentPoco document)
        {
            return user.IsAdministrator || RoleOf(document.Epd2LanguageId, user.Id) >= EpdRoleType.Editor || (user.IsInspector && IsWithInspector(document.Status));
        }

        public static bool CanManageUsers(User user, int epdId)
        {
            return user.IsAdministrator || RoleOf(epdId, user.Id) >= EpdRoleType.Administrator;
        }

        public static EpdRecord Record(int epdId)
        {
            EpdRecord record = State.Epds.FirstOrDefault(e => e.Id == epdId);
            if (record == null)
            {
                throw new KeyNotFoundException(string.Format("The EPD {0} is not stored on the server.", epdId));
            }
            return record;
        }

        /// <summary>
        /// The stored document of an EPD the user may open.
        /// </summary>
        public static EpdDocumentPoco OpenDocument(User user, int epdId)
        {
            EpdDocumentPoco document = Document(Record(epdId).Id);
            Demand(CanOpen(user, document), "You have no rights on this EPD.");
            return document;
        }

        public static EpdDocumentPoco Document(int epdId)
        {
            EpdDocumentPoco document;
            if (!documents.TryGetValue(epdId, out document))
            {
                document = documents[epdId] = EpdPackage.ReadDocument(File.ReadAllBytes(FilePath("epds", epdId)));
            }
            return document;
        }

        public static byte[] Package(int epdId)
        {
            return File.ReadAllBytes(FilePath("epds", epdId));
        }

        public static void StorePackage(int epdId, byte[] package)
        {
            File.WriteAllBytes(FilePath("epds", epdId), package);
            documents.Remove(epdId);
        }

        /// <summary>
        /// Changes the stored document of an EPD (e.g. its status) inside its package.
        /// </summary>
        public static void ChangeDocument(int epdId, Action<EpdDocumentPoco> change)
        {
            StorePackage(epdId, EpdPackage.Change(Package(epdId), change));
        }
    }
}
