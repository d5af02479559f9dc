// Stand-in for the Android platform (cannot run here): Java.Lang types as plain C#, no JVM.
namespace Java.Lang
{
    /// <summary>Base of platform objects; also wraps a plain value (string, int) with value equality.</summary>
    public class Object
    {
        internal readonly object Value;
        public Object() { }
        internal Object(object value) { Value = value; }
        public static implicit operator Object(string s) => s == null ? null : new Object(s);
        public static implicit operator Object(int i) => new Object(i);
        public static explicit operator int(Object o) => System.Convert.ToInt32(o.Value);
        public static explicit operator string(Object o) => o?.ToString();
        public override string ToString() => Value != null ? System.Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture) : base.ToString();
        public override bool Equals(object o) => Value == null ? ReferenceEquals(this, o) : o is Object j && Equals(Value, j.Value);
        public override int GetHashCode() => Value?.GetHashCode() ?? base.GetHashCode();
    }

    public interface ICharSequence { }
}

namespace Java.Net { internal class Placeholder { } }
