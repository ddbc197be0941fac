// Stand-in for the Parse SDK (Parse) and the game's Parse app: one in-process store for the
// process, holding objects by class and id, which these members really read and write. No game
// rules: the server code that fills in quest fields is not here. ParseStore.Clear empties it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
    /// <summary>
    /// Keeps saved objects as rows in ParseStore's shared dictionary, keyed by id alone and guarded
    /// by the one gate lock. ParseObject records each edit twice, in its local data and as a
    /// pending operation. SaveNow replays those operations onto the row and then reads the stored
    /// values back. Queries, fetches and logins rebuild objects from rows with Load. Every call has
    /// finished before its task is returned, whereas the Parse SDK sends each call over the network
    /// and completes it later.
    /// </summary>
    public class ParseException : Exception
    {
        /// <summary>
        /// Only three codes are defined here, while the Parse SDK's enum has many more, among them
        /// codes for a missing username or password.
        /// </summary>
        public enum ErrorCode { OtherCause = -1, ObjectNotFound = 101, UsernameTaken = 202 }
        public ErrorCode Code { get; private set; }
        public ParseException(ErrorCode code, string message) : base(message) { Code = code; }
    }

    /// <summary>The app's data: what a save sends and a query reads back.</summary>
    public static class ParseStore
    {
        internal sealed class Pointer
        {
            public string ClassName, Id;
            public override bool Equals(object o) { return o is Pointer p && p.ClassName == ClassName && p.Id == Id; }
            public override int GetHashCode() { return (ClassName + "/" + Id).GetHashCode(); }
        }

        internal sealed class Row
        {
            public string ClassName, Id, Password;
            public DateTime CreatedAt, UpdatedAt;
            public Dictionary<string, object> Data = new Dictionary<string, object>();
        }

        internal static readonly object gate = new object();
        internal static readonly Dictionary<string, Row> rows = new Dictionary<string, Row>();
        static readonly Random random = new Random();

        public static void Clear()
        {
            lock (gate) rows.Clear();
            ParseUser.CurrentUser = null;
        }

        internal static Row Find(string className, string id)
        {
            Row r;
            return id != null && rows.TryGetValue(id, out r) && r.ClassName == className ? r : null;
        }

        internal static string NewId()
        {
            const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            string id;
            do id = new string(Enumerable.Range(0, 10).Select(_ => chars[random.Next(chars.Length)]).ToArray());
            while (rows.ContainsKey(id));
            return id;
        }

        internal static object Encode(object v)
        {
            if (v is ParseObject o) return new Pointer { ClassName = o.ClassName, Id = o.ObjectId };
            if (v is string || v == null) return v;
            if (v is IEnumerable e) return e.Cast<object>().Select(Encode).ToList();
            return v;
        }

        /// <summary>Stored value to local value: pointers become objects, with fields when included.</summary>
        internal static object Decode(object v, bool include, Dictionary<string, ParseObject> known)
        {
            if (v is Pointer p)
            {
                ParseObject cached;
                if (!include && known != null && known.TryGetValue(p.Id, out cached)) return cached;
                ParseObject o = ParseObject.Create(p.ClassName);
                o.objectId = p.Id;
                Row r = Find(p.ClassName, p.Id);
                if (include && r != null) o.Load(r, null);
                return o;
            }
            if (v is List<object> list) return list.Select(k => Decode(k, include, known)).ToList();
            return v;
        }

        internal static ParseException NotFound() { return new ParseException(ParseException.ErrorCode.ObjectNotFound, "Object not found."); }
    }

    public class ParseObject
    {
        enum OpKind { Set, Delete, Increment, Add, AddUnique }

        sealed class Op
        {
            public OpKind Kind;
            public object Value;
        }

        internal readonly Dictionary<string, object> data = new Dictionary<string, object>();
        readonly Dictionary<string, Op> ops = new Dictionary<string, Op>();
        internal string objectId;

        public string ClassName { get; private set; }
        public string ObjectId { get { return objectId; } set { objectId = value; } }
        public DateTime? CreatedAt { get; private set; }
        public DateTime? UpdatedAt { get; private set; }

        public ParseObject(string className) { ClassName = className; }

        internal static ParseObject Create(string className)
        {
            return className == "_User" ? new ParseUser() : new ParseObject(className);
        }

        public static ParseQuery<ParseObject> GetQuery(string className) { return new ParseQuery<ParseObject>(className); }

        public object this[string key]
        {
            get { lock (data) return data[key]; }
            set { Set(key, OpKind.Set, value, value); }
        }

        public bool ContainsKey(string key) { lock (data) return data.ContainsKey(key); }
        public T Get<T>(string key) { return (T)Convert(typeof(T), this[key]); }

        public void Remove(string key)
        {
            lock (data)
            {
                data.Remove(key);
                ops[key] = new Op { Kind = OpKind.Delete };
            }
        }

        public void Increment(string key, long amount)
        {
            lock (data)
            {
                object old;
                data.TryGetValue(key, out old);
                object sum = Sum(old, amount);
                Op op;
                if (!ops.TryGetValue(key, out op)) ops[key] = new Op { Kind = OpKind.Increment, Value = amount };
                else if (op.Kind == OpKind.Increment) op.Value = (long)op.Value + amount;
                else ops[key] = new Op { Kind = OpKind.Set, Value = sum };
                data[key] = sum;
            }
        }

        static object Sum(object old, long amount)
        {
            if (old is double d) return d + amount;
            if (old is int i && i + amount <= int.MaxValue && i + amount >= int.MinValue) return (int)(i + amount);
            return old == null ? (object)(int)amount : System.Convert.ToInt64(old) + amount;
        }

        public void AddToList(string key, object value) { AddRangeToList(key, new[] { value }); }
        public void AddRangeToList<T>(string key, IEnumerable<T> values) { AddItems(key, values.Cast<object>(), false); }
        public void AddUniqueToList(string key, object value) { AddRangeUniqueToList(key, new[] { value }); }
        public void AddRangeUniqueToList<T>(string key, IEnumerable<T> values) { AddItems(key, values.Cast<object>(), true); }

        void AddItems(string key, IEnumerable<object> values, bool unique)
        {
            lock (data)
            {
                object old;
                data.TryGetValue(key, out old);
                List<object> list = old is IEnumerable e && !(old is string) ? e.Cast<object>().ToList() : new List<object>();
                List<object> added = new List<object>();
                foreach (object v in values)
                {
                    if (unique && list.Any(k => Same(k, v))) continue;
                    list.Add(v);
                    added.Add(v);
                }
                data[key] = list;
                OpKind kind = unique ? OpKind.AddUnique : OpKind.Add;
                Op op;
                if (!ops.TryGetValue(key, out op)) ops[key] = new Op { Kind = kind, Value = values.ToList() };
                else if (op.Kind == kind) ((List<object>)op.Value).AddRange(values);
                else ops[key] = new Op { Kind = OpKind.Set, Value = list };
            }
        }

        void Set(string key, OpKind kind, object local, object opValue)
        {
            lock (data)
            {
                data[key] = local;
                ops[key] = new Op { Kind = kind, Value = opValue };
            }
        }

        internal static bool Same(object a, object b) { return Equals(ParseStore.Encode(a), ParseStore.Encode(b)); }

        internal virtual void Load(ParseStore.Row row, HashSet<string> includes)
        {
            lock (data)
            {
                objectId = row.Id;
                CreatedAt = row.CreatedAt;
                UpdatedAt = row.UpdatedAt;
                data.Clear();
                ops.Clear();
                foreach (var kv in row.Data) data[kv.Key] = ParseStore.Decode(kv.Value, includes != null && includes.Contains(kv.Key), null);
            }
        }

        IEnumerable<ParseObject> Children()
        {
            List<object> values;
            lock (data) values = data.Values.ToList();
            foreach (object v in values)
            {
                if (v is ParseObject o) yield return o;
                else if (v is IEnumerable e && !(v is string))
                {
                    foreach (object k in e) if (k is ParseObject c) yield return c;
                }
            }
        }

        /// <summary>Applies the pending operations to the stored row, then takes back the stored values of those keys.</summary>
        internal virtual void SaveNow()
        {
            foreach (ParseObject child in Children()) if (child.objectId == null) child.SaveNow();
            lock (ParseStore.gate)
            {
                lock (data)
                {
                    ParseStore.Row row = ParseStore.Find(ClassName, objectId);
                    DateTime now = DateTime.UtcNow;
                    if (row == null)
                    {
                        if (objectId != null) throw ParseStore.NotFound();
                        row = new ParseStore.Row { ClassName = ClassName, Id = ParseStore.NewId(), CreatedAt = now };
                        foreach (var kv in data) if (!ops.ContainsKey(kv.Key)) row.Data[kv.Key] = ParseStore.Encode(kv.Value);
                        ParseStore.rows[row.Id] = row;
                        objectId = row.Id;
                        CreatedAt = now;
                    }
                    foreach (var kv in ops)
                    {
                        object stored;
                        row.Data.TryGetValue(kv.Key, out stored);
                        switch (kv.Value.Kind)
                        {
                            case OpKind.Set: row.Data[kv.Key] = ParseStore.Encode(kv.Value.Value); break;
                            case OpKind.Delete: row.Data.Remove(kv.Key); break;
                            case OpKind.Increment: row.Data[kv.Key] = Sum(stored, (long)kv.Value.Value); break;
                            default:
                                List<object> list = stored as List<object> ?? new List<object>();
                                foreach (object v in (List<object>)kv.Value.Value)
                                {
                                    object e = ParseStore.Encode(v);
                                    if (kv.Value.Kind == OpKind.Add || !list.Contains(e)) list.Add(e);
                                }
                                row.Data[kv.Key] = list;
                                break;
                        }
                    }
                    row.UpdatedAt = now;
                    UpdatedAt = now;
                    foreach (string key in ops.Keys)
                    {
                        object stored;
                        if (!row.Data.TryGetValue(key, out stored)) continue;
                        var known = new Dictionary<string, ParseObject>();
                        object old;
                        if (data.TryGetValue(key, out old))
                        {
                            if (old is ParseObject po && po.objectId != null) known[po.objectId] = po;
                            else if (old is IEnumerable e && !(old is string))
                            {
                                foreach (object k in e) if (k is ParseObject c && c.objectId != null) known[c.objectId] = c;
                            }
                        }
                        data[key] = ParseStore.Decode(stored, false, known);
                    }
                    ops.Clear();
                }
            }
        }

        public Task SaveAsync()
        {
            try
            {
                SaveNow();
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        internal static object Convert(Type type, object value)
        {
            if (value == null || type.IsInstanceOfType(value) && !(value is IList && type.IsGenericType)) return value;
            if (type == typeof(int)) return System.Convert.ToInt32(value);
            if (type == typeof(long)) return System.Convert.ToInt64(value);
            if (type == typeof(float)) return System.Convert.ToSingle(value);
            if (type == typeof(double)) return System.Convert.ToDouble(value);
            if (type.IsGenericType && value is IEnumerable e)
            {
                Type item = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
                foreach (object v in e) list.Add(Convert(item, v));
                return list;
            }
            return value;
        }
    }

    public class ParseUser : ParseObject
    {
        internal string password;
        static ParseUser current;

        public ParseUser() : base("_User") { }

        /// <summary>
        /// Held only in memory for this process, whereas the Parse SDK also stores the current user
        /// on disk so that it survives a restart.
        /// </summary>
        public static ParseUser CurrentUser
        {
            get { return current; }
            internal set { current = value; }
        }

        public string Username
        {
            get { return ContainsKey("username") ? Get<string>("username") : null; }
            set { this["username"] = value; }
        }

        public string Password { set { password = value; } }

        /// <summary>
        /// Only a duplicate username is refused here, whereas the Parse SDK also refuses a sign-up
        /// whose username or password is empty.
        /// </summary>
        public Task SignUpAsync()
        {
            lock (ParseStore.gate)
            {
                if (ParseStore.rows.Values.Any(r => r.ClassName == "_User" && r.Data.TryGetValue("username", out object n) && (string)n == Username))
                {
                    return Task.FromException(new ParseException(ParseException.ErrorCode.UsernameTaken, "Account already exists for this username."));
                }
                SaveNow();
                ParseStore.rows[ObjectId].Password = password;
            }
            CurrentUser = this;
            return Task.CompletedTask;
        }

        public static Task<ParseUser> LogInAsync(string username, string password)
        {
            lock (ParseStore.gate)
            {
                ParseStore.Row row = ParseStore.rows.Values.FirstOrDefault(r => r.ClassName == "_User" && r.Data.TryGetValue("username", out object n) && (string)n == username);
                if (row == null || row.Password != password)
                {
                    return Task.FromException<ParseUser>(new ParseException(ParseException.ErrorCode.ObjectNotFound, "Invalid username/password."));
                }
                ParseUser user = new ParseUser();
                user.Load(row, null);
                CurrentUser = user;
                return Task.FromResult(user);
            }
        }

        public static Task LogOutAsync()
        {
            CurrentUser = null;
            return Task.CompletedTask;
        }
    }

    public class ParseQuery<T> where T : ParseObject
    {
        readonly string className;
        readonly HashSet<string> includes = new HashSet<string>();
        readonly List<Func<ParseStore.Row, bool>> conditions = new List<Func<ParseStore.Row, bool>>();
        string orderBy;

        public ParseQuery(string className) { this.className = className; }

        ParseQuery<T> With(Action<ParseQuery<T>> change)
        {
            ParseQuery<T> q = new ParseQuery<T>(className) { orderBy = orderBy };
            q.includes.UnionWith(includes);
            q.conditions.AddRange(conditions);
            change(q);
            return q;
        }

        /// <summary>
        /// The key is matched whole against top-level fields only, so a dotted path that Parse
        /// would follow into a nested pointer loads nothing here.
        /// </summary>
        public ParseQuery<T> Include(string key) { return With(q => q.includes.Add(key)); }
        public ParseQuery<T> WhereDoesNotExist(string key) { return With(q => q.conditions.Add(r => !r.Data.ContainsKey(key))); }

        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            object encoded = ParseStore.Encode(value);
            return With(q => q.conditions.Add(r => r.Data.TryGetValue(key, out object v) && Equals(v, encoded)));
        }

        public ParseQuery<T> OrderBy(string key) { return With(q => q.orderBy = key); }

        T Read(ParseStore.Row row)
        {
            ParseObject o = ParseObject.Create(className);
            o.Load(row, includes);
            return (T)o;
        }

        static object SortKey(ParseStore.Row r, string key)
        {
            if (key == "createdAt") return r.CreatedAt;
            if (key == "updatedAt") return r.UpdatedAt;
            return r.Data.TryGetValue(key, out object v) ? v : null;
        }

        /// <summary>
        /// Returns every matching row with no cap, whereas a Parse server returns at most 100
        /// results unless the query sets a limit.
        /// </summary>
        public Task<IEnumerable<T>> FindAsync()
        {
            lock (ParseStore.gate)
            {
                IEnumerable<ParseStore.Row> found = ParseStore.rows.Values.Where(r => r.ClassName == className && conditions.All(c => c(r)));
                if (orderBy != null) found = found.OrderBy(r => SortKey(r, orderBy));
                return Task.FromResult<IEnumerable<T>>(found.Select(Read).ToList());
            }
        }

        public Task<T> GetAsync(string objectId)
        {
            lock (ParseStore.gate)
            {
                ParseStore.Row row = ParseStore.Find(className, objectId);
                return row == null ? Task.FromException<T>(ParseStore.NotFound()) : Task.FromResult(Read(row));
            }
        }
    }

    public static class ParseExtensions
    {
        public static Task<T> FetchAsync<T>(this T obj) where T : ParseObject
        {
            lock (ParseStore.gate)
            {
                ParseStore.Row row = ParseStore.Find(obj.ClassName, obj.ObjectId);
                if (row == null) return Task.FromException<T>(ParseStore.NotFound());
                obj.Load(row, null);
                return Task.FromResult(obj);
            }
        }

        /// <summary>
        /// Saves the objects one at a time as separate saves, whereas the Parse SDK sends them as
        /// one batch request, so here an earlier object stays saved when a later one fails.
        /// </summary>
        public static Task SaveAllAsync<T>(this IEnumerable<T> objects) where T : ParseObject
        {
            return Task.WhenAll(objects.Select(o => o.SaveAsync()).ToArray());
        }
    }
}
