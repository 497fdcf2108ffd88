// Part of the stand-in for the Xbim IFC toolkit: the core (instances, store, header, transactions, value types' contract).
//
// CONVENTIONS for everyone adding entity and value classes (the STEP reader/writer in Step21.cs relies on them):
// * Entity: a plain public class deriving (directly or through its IFC supertypes) from Xbim.Common.PersistEntity, in the
//   namespace Xbim names (Xbim.Ifc4x3.Kernel.IfcRoot, Xbim.Ifc4.Kernel.IfcRoot ...), with a public parameterless constructor
//   (the default one). IFC ABSTRACT entities are C# `abstract`. The class name is the IFC name (written upper-cased to STEP).
//   Both schemas live in this assembly: IFC4.3 under Xbim.Ifc4x3.*, IFC4 (also used for IFC4X1 files) under Xbim.Ifc4.*;
//   a class name must be unique within its schema. Enums: IFC4.3 ones beside their entity (Xbim.Ifc4x3.ProfileResource.
//   IfcProfileTypeEnum); IFC4 ones all in Xbim.Ifc4.Interfaces. Enum members are the IFC names.
// * Explicit IFC attributes, and nothing else, are (a) public instance properties with a public setter, and (b) get-only
//   properties typed IItemSet<X> / IOptionalItemSet<X>, initialised to `new ItemSet<X>()` (nested: IItemSet<IItemSet<X>>).
//   They are written/read in declaration order, supertype's first, so declare them in the schema's order and make the
//   property types follow it: OPTIONAL value types are Nullable (IfcLabel?, IfcXxxEnum?), entity refs are the entity class
//   or the select interface. Example: `public IfcLabel? Name { get; set; }`, `public IItemSet<IfcFace> CfsFaces { get; } = new ItemSet<IfcFace>();`
// * Everything else is get-only (not an item set) or a method and is never written: inverse attributes, derived values,
//   helpers such as SetXYZ or X/Y/Z. Inverse attributes are IEnumerable<T> computed from the relationship objects, e.g.
//   `public IEnumerable<IfcRelAssociates> HasAssociations => Model.Instances.Where<IfcRelAssociates>(r => r.RelatedObjects.Contains(this));`
//   (Ifc4x3 IfcObjectDefinition). Entities are created through model.Instances.New<T>() so that Model is set.
// * Select: a public interface in the namespace Xbim names, implemented by its members (IfcAxis2Placement, IfcDefinitionSelect);
//   a select of value types extends IExpressValueType (IfcValue, IfcSimpleValue, IfcMeasureValue, IfcSegmentIndexSelect).
// * Value type (defined type): a `readonly struct` implementing IExpressValueType (or a value select) with ONE public
//   constructor taking the underlying value (string, double, long, bool, bool? or a List<X>); the reader builds it through
//   that constructor. Pattern: see Ifc4x3/MeasureResource.cs.
// * STEP form: null $, entity #n, enum .X., bool .T./.F., IfcLogical unknown .U., real always with a point (1., 1.E-05),
//   sets (a,b) (an empty OPTIONAL set is $), a value in a select-typed property IFCLABEL('x'). An attribute that IFC redeclares
//   as DERIVED in a subtype is virtual, and the subtype overrides it get-only with the derivation: written *, skipped when read.
// * New<T>() gives a settable property named GlobalId a fresh IFC GlobalId and one named OwnerHistory the store's owner history.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xbim.Common;
using Xbim.Common.Step21;
using Xbim.IO;
using Xbim.IO.Step21;

namespace Xbim.Common
{
    public interface IPersistEntity { int EntityLabel { get; } }

    public interface IModel { IEntityCollection Instances { get; } }

    /// <summary>Base of every entity class: the label (1,2,3... in creation order, kept through a file) and the owning model.</summary>
    public abstract class PersistEntity : IPersistEntity
    {
        public int EntityLabel { get; internal set; }
        public IModel Model { get; internal set; }
    }

    /// <summary>Implemented by all value (defined) types; Value is the underlying string, double, long, bool... boxed.</summary>
    public interface IExpressValueType { object Value { get; } }

    public interface IEntityCollection : IEnumerable<IPersistEntity>
    {
        T New<T>() where T : IPersistEntity, new();
        T New<T>(Action<T> init) where T : IPersistEntity, new();
        IEnumerable<T> OfType<T>();
        IEnumerable<T> Where<T>(Func<T, bool> condition);
        T FirstOrDefault<T>();
        T FirstOrDefault<T>(Func<T, bool> condition);
        int Count { get; }
    }

    public interface ITransaction : IDisposable { void Commit(); }

    public interface IItemSet<T> : IList<T>
    {
        void AddRange(IEnumerable<T> values);
        /// <summary>The item at index; for a set of sets, index == Count first appends a new empty inner set.</summary>
        T GetAt(int index);
    }

    public interface IOptionalItemSet<T> : IItemSet<T> { }

    public class ItemSet<T> : List<T>, IOptionalItemSet<T>
    {
        public T GetAt(int index)
        {
            if (index == Count && Step.IsItemSet(typeof(T)))
                Add((T)Activator.CreateInstance(typeof(ItemSet<>).MakeGenericType(typeof(T).GetGenericArguments())));
            return this[index];
        }
    }

    public delegate void ReportProgressDelegate(int percentProgress, object userState);
}

namespace Xbim.Common.Step21
{
    public enum XbimSchemaVersion { Ifc2X3, Ifc4, Ifc4x1, Ifc4x3 }

    public interface IStepFileHeader
    {
        StepFileDescription FileDescription { get; }
        StepFileName FileName { get; }
    }

    public class StepFileHeader : IStepFileHeader
    {
        public StepFileDescription FileDescription { get; } = new StepFileDescription();
        public StepFileName FileName { get; } = new StepFileName();
    }

    /// <summary>FILE_DESCRIPTION(description, implementation_level).</summary>
    public class StepFileDescription
    {
        public IList<string> Description { get; } = new List<string>();
        public string ImplementationLevel { get; set; } = "2;1";
    }

    /// <summary>FILE_NAME(name, time_stamp, author, organization, preprocessor_version, originating_system, authorization).</summary>
    public class StepFileName
    {
        public string Name { get; set; } = "";
        public string TimeStamp { get; set; } = "";
        public IList<string> AuthorName { get; } = new List<string>();
        public IList<string> Organization { get; } = new List<string>();
        public string PreprocessorVersion { get; set; } = "";
        public string OriginatingSystem { get; set; } = "";
        public string AuthorizationName { get; set; } = "";
    }
}

namespace Xbim.IO
{
    public enum StorageType { Ifc, IfcXml, IfcZip, Xbim }
    public enum XbimStoreType { InMemoryModel, EsentDatabase }
}

namespace Xbim.Ifc
{
    public class XbimEditorCredentials
    {
        public string ApplicationDevelopersName { get; set; }
        public string ApplicationFullName { get; set; }
        public string ApplicationIdentifier { get; set; }
        public string ApplicationVersion { get; set; }
        public string EditorsFamilyName { get; set; }
        public string EditorsGivenName { get; set; }
        public string EditorsOrganisationName { get; set; }
    }

    /// <summary>An in-memory IFC model saved to and opened from IFC STEP files (ISO 10303-21).</summary>
    public class IfcStore : IModel, IDisposable
    {
        // Set by 009's IfcOwnershipUtils through reflection to reuse an existing owner history.
        private Xbim.Ifc4.Interfaces.IIfcOwnerHistory _ownerHistoryAddObject;
        private Xbim.Ifc4.Interfaces.IIfcOwnerHistory _ownerHistoryModifyObject; // kept for that caller; changes are not tracked
        private readonly XbimEditorCredentials _editor;
        private readonly EntityCollection _instances;

        private IfcStore(XbimEditorCredentials editor, XbimSchemaVersion schema)
        {
            if (Step.SchemaName(schema) == null) throw new NotSupportedException($"The Xbim stand-in has no {schema} classes.");
            _editor = editor;
            SchemaVersion = schema;
            _instances = new EntityCollection(this);
        }

        public XbimSchemaVersion SchemaVersion { get; }
        public IEntityCollection Instances => _instances;
        public IStepFileHeader Header { get; } = new StepFileHeader();

        public static IfcStore Create(XbimEditorCredentials editorDetails, XbimSchemaVersion ifcVersion, XbimStoreType storageType)
        {
            var store = new IfcStore(editorDetails, ifcVersion);
            var name = store.Header.FileName;
            name.TimeStamp = DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss");
            if (editorDetails != null)
            {
                name.AuthorName.Add((editorDetails.EditorsGivenName + " " + editorDetails.EditorsFamilyName).Trim());
                name.Organization.Add(editorDetails.EditorsOrganisationName ?? "");
                name.OriginatingSystem = (editorDetails.ApplicationFullName + " " + editorDetails.ApplicationVersion).Trim();
            }
            name.PreprocessorVersion = "MatchFEM Xbim stand-in";
            return store;
        }

        /// <summary>Opens an IFC STEP file written by this stand-in (entity labels are kept).</summary>
        public static IfcStore Open(string path, XbimEditorCredentials editorDetails = null, double? ifcDatabaseSizeThreshHold = null,
            ReportProgressDelegate progDelegate = null, int codePageOverride = -1)
        {
            if (!File.Exists(path)) throw new FileNotFoundException("IFC file not found: " + path, path);
            var file = StepFile.Parse(File.ReadAllText(path));
            var store = new IfcStore(editorDetails, Step.SchemaVersion(file.Schema));
            file.Load(store.Header, store._instances);
            return store;
        }

        /// <summary>Writes IFC STEP text; ".ifc" is appended to fileName unless it already ends with it.</summary>
        public void SaveAs(string fileName, StorageType? format = null, ReportProgressDelegate progDelegate = null)
        {
            if (format != null && format != StorageType.Ifc) throw new NotSupportedException($"The Xbim stand-in only writes IFC STEP files, not {format}.");
            if (!fileName.EndsWith(".ifc", StringComparison.OrdinalIgnoreCase)) fileName += ".ifc";
            using (var w = new StreamWriter(fileName, false, new System.Text.UTF8Encoding(false)))
                StepFile.Write(w, Header, Step.SchemaName(SchemaVersion), _instances);
        }

        public ITransaction BeginTransaction(string txnName) => new Transaction();

        public void Dispose() { }

        private sealed class Transaction : ITransaction
        {
            public void Commit() { }
            public void Dispose() { }
        }

        /// <summary>The owner history given to new entities; made once from the editor credentials (none without them).</summary>
        internal Xbim.Ifc4.Interfaces.IIfcOwnerHistory OwnerHistoryAdd()
        {
            if (_ownerHistoryAddObject != null || _editor == null) return _ownerHistoryAddObject;
            var c = _editor;
            var person = _instances.Make("IfcPerson", ("FamilyName", c.EditorsFamilyName), ("GivenName", c.EditorsGivenName));
            var organisation = _instances.Make("IfcOrganization", ("Name", c.EditorsOrganisationName));
            var user = _instances.Make("IfcPersonAndOrganization", ("ThePerson", person), ("TheOrganization", organisation));
            var developer = _instances.Make("IfcOrganization", ("Name", c.ApplicationDevelopersName));
            var application = _instances.Make("IfcApplication", ("ApplicationDeveloper", developer), ("Version", c.ApplicationVersion),
                ("ApplicationFullName", c.ApplicationFullName), ("ApplicationIdentifier", c.ApplicationIdentifier));
            return _ownerHistoryAddObject = (Xbim.Ifc4.Interfaces.IIfcOwnerHistory)_instances.Make("IfcOwnerHistory",
                ("OwningUser", user), ("OwningApplication", application), ("ChangeAction", new StepEnum("ADDED")),
                ("CreationDate", DateTimeOffset.UtcNow.ToUnixTimeSeconds()));
        }
    }

    /// <summary>model.Instances: the entities in label (creation) order.</summary>
    internal sealed class EntityCollection : IEntityCollection
    {
        private readonly IfcStore _store;
        private readonly List<IPersistEntity> _items = new List<IPersistEntity>();
        private readonly Dictionary<int, IPersistEntity> _byLabel = new Dictionary<int, IPersistEntity>();
        private int _lastLabel;

        internal EntityCollection(IfcStore store) { _store = store; }

        internal Dictionary<string, Type> Types => Step.SchemaTypes(_store.SchemaVersion);

        /// <summary>Creates an entity; one with a settable GlobalId gets a new one, one with a settable OwnerHistory gets the store's.</summary>
        public T New<T>() where T : IPersistEntity, new()
        {
            var type = typeof(T);
            if (!Types.TryGetValue(type.Name.ToUpperInvariant(), out var known) || known != type)
                throw new InvalidOperationException($"{type.FullName} is not an entity of this {_store.SchemaVersion} model.");
            var ownerHistoryProperty = Settable(type, "OwnerHistory");
            var ownerHistory = ownerHistoryProperty == null ? null : _store.OwnerHistoryAdd();
            var entity = new T();
            Add(entity, _lastLabel + 1);
            var globalId = Settable(type, "GlobalId");
            globalId?.SetValue(entity, Step.ToValue(Step.NewGlobalId(), globalId.PropertyType, this));
            if (ownerHistory != null && ownerHistoryProperty.PropertyType.IsInstanceOfType(ownerHistory))
                ownerHistoryProperty.SetValue(entity, ownerHistory);
            return entity;
        }

        public T New<T>(Action<T> init) where T : IPersistEntity, new()
        {
            var entity = New<T>();
            init?.Invoke(entity);
            return entity;
        }

        public IEnumerable<T> OfType<T>()
        {
            for (int i = 0, n = _items.Count; i < n; i++)
                if (_items[i] is T t) yield return t;
        }

        public IEnumerable<T> Where<T>(Func<T, bool> condition) => Enumerable.Where(OfType<T>(), condition);
        public T FirstOrDefault<T>() => Enumerable.FirstOrDefault(OfType<T>());
        public T FirstOrDefault<T>(Func<T, bool> condition) => Enumerable.FirstOrDefault(OfType<T>(), condition);
        public int Count => _items.Count;
        public IPersistEntity this[int label] => _byLabel.TryGetValue(label, out var e) ? e : null;
        public IEnumerator<IPersistEntity> GetEnumerator() => OfType<IPersistEntity>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal void Add(IPersistEntity entity, int label)
        {
            if (_byLabel.ContainsKey(label)) throw new InvalidOperationException($"Entity label #{label} is used twice.");
            var e = (PersistEntity)(object)entity;
            e.EntityLabel = label;
            e.Model = _store;
            _items.Add(e);
            _byLabel.Add(label, e);
            _lastLabel = Math.Max(_lastLabel, label);
        }

        /// <summary>Creates an entity of this schema by IFC name and sets attributes from raw values (as read from STEP, or entities).</summary>
        internal IPersistEntity Make(string ifcName, params (string Attribute, object Raw)[] attributes)
        {
            var entity = (IPersistEntity)Activator.CreateInstance(Types[ifcName.ToUpperInvariant()]);
            Add(entity, _lastLabel + 1);
            foreach (var (attribute, raw) in attributes)
            {
                var p = entity.GetType().GetProperty(attribute);
                p.SetValue(entity, Step.ToValue(raw, p.PropertyType, this));
            }
            return entity;
        }

        private static System.Reflection.PropertyInfo Settable(Type type, string name)
        {
            var p = type.GetProperty(name);
            return p?.SetMethod != null && p.SetMethod.IsPublic ? p : null;
        }
    }
}
