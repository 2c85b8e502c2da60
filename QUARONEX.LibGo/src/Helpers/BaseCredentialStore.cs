/*
 * Keeps an in-memory table of named authentication entries, each held both as an object and as its
 * encrypted XML text, and moves them between that table and per-id files. Entry classes must be
 * registered first: the XML serializer is built from the registered types, and adding an object of
 * any other type is refused. Read-only entries loaded from a program folder are also copied to a
 * backup, so that removing or unloading a user entry with the same id brings the read-only one
 * back. Public methods share one lock, which C# lets the same thread re-enter, so their calls into
 * each other don't block.
 */
using QUARONEX.LibGo.Data.Helpers;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace QUARONEX.LibGo.Helpers;

public abstract class BaseCredentialStore
{
    //  We try to avoid using passwords directly in configuration files, or in calls
    //  to methods, where they can be logged.  Credentials are maintained in separate files
    //  which are encrypted.  These objects keep track of the decrypted, memory resident copies.
    protected sealed class Entry
    {
        /// <summary>
        /// Encrypted XML text that the entry was parsed from or saved as; addEntry compares it to
        /// skip reloading unchanged content.
        /// </summary>
        public string Code;
        public AuthenticationEntry AuthenticationEntry;
    };

    // Type names of authorization-code classes that are available to establish connections.
    private readonly Dictionary<string, Type> authTypes = new();
    /// <summary>
    /// Appended to an id to form a file name and used as the filter when scanning folders, e.g. id
    /// "db" with ".crdntl" gives "db.crdntl".
    /// </summary>
    public readonly string FileExtension;

    // the authenticateion ids of authenticators that are available to establish connections.
    protected readonly Dictionary<string, Entry> entries = new();

    // Copies of read-only entries, restored when a user entry with the same id is removed.
    private readonly Dictionary<string, Entry> readonlyBackup = new();

    private readonly object lockObject = new();

    // Encryption is obfuscation that makes SaveAs/Open snooping only detect text where it is extremely unlikely to stumble onto plaintext passwords or API-keys.
    // It's not meant to provide strong security.
    private readonly Encryption encryption;

    private static byte[] EBytes = new byte[16];

    public BaseCredentialStore(string extension)
    {
        FileExtension = extension;
        encryption = new(EBytes);
    }

    /// <summary>
    /// Keys authTypes by the XmlType name when the class declares one and by the class name
    /// otherwise, so the key matches the type part of an "Authentication" option.
    /// </summary>
    public static string GetTypeName(Type t) => CustomAttributeExtensions.GetCustomAttribute<XmlTypeAttribute>(t)?.TypeName ?? t.Name;

    /// <summary>
    /// Uses the same encryption object as the entry files, so GetProductCodeFromToken reverses it.
    /// </summary>
    public string GenerateTokenFromProductCode(string code) => encryption.EncryptString(code);

    public string GetProductCodeFromToken(string code) => encryption.DecryptString(code);

    public string UserCredentialsFolder
    {
        get;
        private set;
    }

    private XmlSerializer serializer = null;

    /// <summary>
    /// Built lazily and cached; RegisterType clears the cache because an XmlSerializer knows only
    /// the extra types given at construction, so one built earlier could not handle a newly
    /// registered class.
    /// </summary>
    private XmlSerializer GetSerializer()
    {
        lock (lockObject)
        {
            if (serializer is null)
                serializer = new(
                    typeof(AuthenticationEntry),
                    authTypes.Values.ToArray());
            return serializer;
        }
    }

    //------------------------------------------
    public IEnumerable<Type> GetTypes()
    {
        return authTypes.Values.ToArray();
    }

    public IEnumerable<string> Ids
    {
        get
        {
            lock (lockObject)
                return entries.Keys.ToArray();
        }
    }

    public bool ContainsId(string id)
    {
        lock (lockObject)
            return entries.ContainsKey(id);
    }

    public bool HasReadonlyBackUp(string id)
    {
        lock (lockObject)
            return readonlyBackup.ContainsKey(id);
    }

    public bool IsReadonly(string id)
    {
        lock (lockObject)
        {
            if (id is not null && entries.TryGetValue(id, out var entry))
                return entry.AuthenticationEntry.IsReadonly;
            else
                return false;
        }
    }

    /// <summary>
    /// Drops every user entry and restores its read-only backup where one exists, so nothing from
    /// the previous folder remains; read-only entries stay, and the new folder is loaded as user
    /// entries.
    /// </summary>
    public void SetUserCredentialsFolder(string folder)
    {
        lock (lockObject)
        {
            foreach (var kvp in entries.ToArray())
            {
                if (!kvp.Value.AuthenticationEntry.IsReadonly)
                {
                    entries.Remove(kvp.Key);
                    if (readonlyBackup.TryGetValue(kvp.Key, out var backup))
                        entries.Add(kvp.Key, new Entry { AuthenticationEntry = backup.AuthenticationEntry, Code = backup.Code });
                }
            }
            UserCredentialsFolder = folder;
            LoadFromFolder(UserCredentialsFolder);
        }
    }

    public void RegisterType<T>()
        where T : AuthenticationEntry
    {
        lock (lockObject)
        {
            var t = typeof(T);
            var typeName = GetTypeName(t);
            // Dictionary.Add throws when a type with the same name is registered twice.
            authTypes.Add(typeName, t);
            serializer = null;
        }
    }

    //-------------------------

    public void LoadFromFolder(string folder, bool isReadonly = false)
    {
        lock (lockObject)
        {
            // A missing folder is skipped without error.
            if (Directory.Exists(folder))
            {
                foreach (var file in Directory.GetFiles(folder, "*" + FileExtension, SearchOption.TopDirectoryOnly))
                {
                    // A file that fails to read, decrypt or deserialize is logged and skipped, so
                    // one bad file does not stop the rest; the file name without extension becomes
                    // the id.
                    try
                    {
                        var id = Path.GetFileNameWithoutExtension(file);
                        var enc = File.ReadAllText(file);
                        AddEntry(id, enc, isReadonly);
                    }
                    catch (System.Exception e)
                    {
                        GlobalLog.LogWarning(e, file);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Parses only; the result is not added to the store.
    /// </summary>
    public AuthenticationEntry LoadFromFile(string file)
    {
        var code = File.ReadAllText(file);
        return LoadFromString(code);
    }

    public AuthenticationEntry LoadFromString(string enc)
    {
        lock (lockObject)
        {
            var dec = encryption.DecryptString(enc);
            using TextReader tr = new StringReader(dec);
            return (AuthenticationEntry)GetSerializer().Deserialize(tr);
        }
    }

    //-------------------------

    public void ImportFromFolder(string folder)
    {
        lock (lockObject)
        {
            foreach (var file in Directory.GetFiles(folder, "*" + FileExtension, SearchOption.TopDirectoryOnly))
                Import(file);
        }
    }

    public void ImportFromFile(string file)
    {
        lock (lockObject)
            Import(file);
    }

    /// <summary>
    /// Unlike LoadFromFolder, a failure here propagates and ends ImportFromFolder's loop. The entry
    /// is written to the user folder only when AddEntry accepts it, which includes the case of
    /// unchanged content.
    /// </summary>
    private void Import(string file)
    {
        var enc = File.ReadAllText(file);
        var id = Path.GetFileNameWithoutExtension(file);
        if (AddEntry(id, enc))
            SaveToUserFolder(id);
    }

    //-------------------------

    public void SaveAllToFolder(string folder)
    {
        lock (lockObject)
        {
            // Entries that are not exportable are skipped without notice, while the single-id
            // SaveToFile throws for them.
            foreach (var kvp in entries.Where(e => e.Value.AuthenticationEntry.IsExportable))
                SaveToFile(kvp.Value.AuthenticationEntry, Path.Combine(folder, kvp.Key + FileExtension));
        }
    }

    public void SaveToFile(string id, string folder)
    {
        lock (lockObject)
        {
            if (entries.TryGetValue(id, out var entry))
            {
                if (!entry.AuthenticationEntry.IsExportable)
                    throw new Exception(string.Format(ResLibGoStrings._0__is_not_exportable_, id));
                SaveToFile(entry.AuthenticationEntry, Path.Combine(folder, id + FileExtension));
            }
            else
                throw new Exception(id + " not found.");
        }
    }

    public void SaveToUserFolder(string id)
    {
        lock (lockObject)
        {
            // Without a user folder nothing is written; an unknown id throws KeyNotFoundException
            // from the indexer.
            if (!string.IsNullOrEmpty(UserCredentialsFolder))
                SaveToFile(entries[id].AuthenticationEntry, Path.Combine(UserCredentialsFolder, id + FileExtension));
        }
    }

    private string SaveToString(AuthenticationEntry entry)
    {
        XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
        // Mapping the empty prefix to the empty namespace stops the serializer from adding its
        // default xsi and xsd declarations to the root element.
        ns.Add("", "");
        using StringWriter sw = new StringWriter();
        GetSerializer().Serialize(sw, entry, ns);
        string s = sw.ToString();
        return encryption.EncryptString(s);
    }

    private void SaveToFile(AuthenticationEntry entry, string file)
    {
        // Creates the target folder first, so saving into a folder that does not exist yet works.
        FileHelpers.CreateDirectorySafe(Path.GetDirectoryName(file));
        using var textWriter = new StreamWriter(file);
        textWriter.Write(SaveToString(entry));
    }

    //-------------------------

    private bool addEntry(string id, string code, bool isReadonly, AuthenticationEntry entry)
    {
        lock (lockObject)
        {
            // If id exists and content is the same do nothing.
            if (entries.TryGetValue(id, out var replaced))
            {
                // Same id, same text and same read-only flag return true without decoding again; a
                // changed flag alone forces a reload.
                if (replaced.Code == code && replaced.AuthenticationEntry.IsReadonly == isReadonly)
                    return true;
            }
            else
                replaced = null;

            // AddEntry(id, entry) passes the object in and it is reused; otherwise the text is
            // decrypted and deserialized here, and a failure throws before the table changes.
            entry ??= LoadFromString(code);
            entry.IsReadonly = isReadonly;

            // An object of an unregistered class returns false and leaves the table as it was.
            if (authTypes.ContainsValue(entry.GetType()))
            {
                if (replaced is null)
                {
                    replaced = new Entry();
                    entries.Add(id, replaced);
                }
                // An existing Entry is overwritten in place; backups and restored entries are
                // always separate Entry objects, so this never alters a backup.
                replaced.Code = code;
                replaced.AuthenticationEntry = entry;
                if (entry.IsReadonly)
                {
                    // Remove before Add replaces an earlier backup for the id, since Add alone
                    // throws on a duplicate key.
                    readonlyBackup.Remove(id);
                    readonlyBackup.Add(id, new Entry { Code = code, AuthenticationEntry = entry });
                }

                return true;
            }
            else
                return false;
        }
    }

    public bool AddEntry(string id, string code, bool isReadonly = false) => addEntry(id, code, isReadonly, null);

    public bool AddEntry(string id, AuthenticationEntry entry)
    {
        // Serializing first makes the stored Code the same text a file would hold; the object
        // itself is kept and its own IsReadonly flag is used.
        string code = SaveToString(entry);
        return addEntry(id, code, entry.IsReadonly, entry);
    }

    public void CreateEntry(string typeandid)
    {
        lock (lockObject)
            GetOrCreateEntry(ProcessInfo.NoDialog, typeandid);
    }

    private AuthenticationEntry GetOrCreateEntry(ProcessInfo processInfo, string typeandid)
    {
        processInfo.ThrowIfCancellationRequested();

        AuthenticationEntry entry;
        CredentialStore.GetAuthenticationTypeAndIdFromString(typeandid, out var type, out var id);
        // An existing id is returned whatever type the string names; only a missing id uses the
        // type to choose the class to create.
        if (entries.TryGetValue(id, out var replaced))
            entry = replaced.AuthenticationEntry;
        else if (authTypes.TryGetValue(type, out var t))
        {
            try
            {
                entry = CreateEntry(id, t);
            }
            catch (OperationCanceledException e)
            {
                // A cancellation is logged when it carries a message, marked on processInfo and
                // rethrown to the caller.
                if (!string.IsNullOrWhiteSpace(e.Message))
                    processInfo.LogWarning(e.Message);
                processInfo.SetCanceled();
                throw;
            }
        }
        else
            throw new Exception("Unknown authenticator type " + type);

        return entry;
    }

    public AuthenticationEntry CreateEntry(string id, Type type)
    {
        lock (lockObject)
        {
            // With no IGetProperties instance the entry cannot be filled in, so this is raised as
            // a cancellation, which GetOrCreateEntry reports on the process.
            if (Singleton<IGetProperties>.Instance is null)
                throw new OperationCanceledException("No UI for entering credentials.");
            var entry = (AuthenticationEntry)Activator.CreateInstance(type);
            LetUserFillAndAddEntry(id, entry, true);
            return entry;
        }
    }

    public void EditEntry(string id)
    {
        lock (lockObject)
        {
            // So there are no problems with retrieving authentication again, if dialog is cancelled on a copy of updated entries.
            var entry = LoadFromString(SaveToString(entries[id].AuthenticationEntry));
            LetUserFillAndAddEntry(id, entry, false);
        }
    }

    private void LetUserFillAndAddEntry(string id, AuthenticationEntry entry, bool creation)
    {
        // Lets user fill in property types that GetProperties delivers.
        if (Singleton<IGetProperties>.Instance is not null && Singleton<IGetProperties>.Instance.GetProperties(id, true, true, entry.GetBag(creation)))
        {
            AddEntry(id, entry);
            SaveToUserFolder(id);
        }
        else
            throw new OperationCanceledException();
    }

    public void Rename(string id, string newId)
    {
        lock (lockObject)
        {
            // Unknown or read-only ids are ignored. Removing first deletes the old file and may
            // restore a read-only backup under the old id; the same object is then stored and
            // saved under newId.
            if (entries.TryGetValue(id, out var data) && !data.AuthenticationEntry.IsReadonly)
            {
                RemoveEntry(id);
                AddEntry(newId, data.AuthenticationEntry);
                SaveToUserFolder(newId);
            }
        }
    }

    public void Clone(string id, string newId)
    {
        lock (lockObject)
        {
            if (entries.TryGetValue(id, out var data))
            {
                // Re-adding the encrypted text parses a new object, and because isReadonly
                // defaults to false the clone is a user entry even when the source is read-only.
                AddEntry(newId, SaveToString(data.AuthenticationEntry));
                SaveToUserFolder(newId);
            }
        }
    }

    public bool RemoveEntry(string id)
    {
        lock (lockObject)
        {
            // Read-only entries are never removed. The user file is deleted first, and a read-only
            // backup with the same id takes the entry's place, so the id can still exist after a
            // true return.
            if (entries.TryGetValue(id, out var entry) && !entry.AuthenticationEntry.IsReadonly)
            {
                if (!string.IsNullOrEmpty(UserCredentialsFolder))
                    FileHelpers.DeleteFile(Path.Combine(UserCredentialsFolder, id + FileExtension));
                if (entries.Remove(id))
                {
                    if (readonlyBackup.TryGetValue(id, out var exists))
                        entries.Add(id, new Entry { AuthenticationEntry = exists.AuthenticationEntry, Code = exists.Code });
                    return true;
                }
            }

            return false;
        }
    }

    public bool NeedToCreateEntryForConnection(string connection, out string typeandid)
    {
        // Looks for "Authentication=type:id|", e.g. "x;Authentication=A:b|rest" gives typeandid
        // "A:b" and returns true when "b" is not stored yet. Without a following '|', or without a
        // ':' in the value, it returns false with typeandid null.
        var pos = connection.IndexOf("Authentication=");

        if (pos >= 0)
        {
            // someone might name it Authenticationxyz.
            var s = connection[(pos + "Authentication".Length + 1)..];
            var sep = s.IndexOf('|');
            if (sep >= 0)
            {
                typeandid = s[..sep];
                pos = typeandid.IndexOf(':');
                if (pos >= 0)
                {
                    var id = typeandid[(pos + 1)..];
                    return !ContainsId(id);
                }
            }
        }
        typeandid = null;
        return false;
    }

    public void ApplyAuthentication(ProcessInfo processInfo, ref string connectionString, Dictionary<string, string> options)
    {
        AuthenticationEntry authenticationEntry = null;
        lock (lockObject)
        {
            // Only the lookup runs under the lock; Apply runs after it is released. Without an
            // "Authentication" option the connection string is left unchanged.
            if (options.TryGetValue("Authentication", out var typeAndId))
                authenticationEntry = GetOrCreateEntry(processInfo, typeAndId);
        }
        authenticationEntry?.Apply(ref connectionString, options);
    }

    public string GetConnectionString(string id)
    {
        lock (lockObject)
        {
            // Null, unknown ids and entries that are not ConnectionStringEntry all give null.
            if (id is not null && entries.TryGetValue(id, out var entry) && entry.AuthenticationEntry is ConnectionStringEntry c)
                return c.GetConnectionString();
            else
                return null;
        }
    }
}
