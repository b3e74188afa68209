// Stand-in for the Telsaren VM's value representation: a tagged value holding a number, text, an
// object, an array, a class, a task, a method or bytes.
using System.Globalization;

namespace Telsaren.VM;

public enum TelsarenType { Nothing, Bool, Int, Double, String, Colour, Date, Time, DateTime, Object, Array, Class, Task, Method, Bytes }

public readonly struct Value : IEquatable<Value>
{
    private readonly long _bits;
    private readonly double _real;
    private readonly object? _ref;

    private Value(TelsarenType type, long bits = 0, double real = 0, object? reference = null)
    {
        Type = type; _bits = bits; _real = real; _ref = reference;
    }

    public TelsarenType Type { get; }

    public static Value NothingValue => default;
    public static Value Int(long v) => new(TelsarenType.Int, v);
    public static Value Bool(bool v) => new(TelsarenType.Bool, v ? 1 : 0);
    public static Value Dbl(double v) => new(TelsarenType.Double, real: v);
    public static Value Str(string v) => new(TelsarenType.String, reference: v ?? throw new ArgumentNullException(nameof(v)));
    public static Value Colour(long argb) => new(TelsarenType.Colour, argb);
    public static Value Obj(TelsarenInstance v) => new(TelsarenType.Object, reference: v ?? throw new ArgumentNullException(nameof(v)));
    public static Value Task(TelsarenTask t) => new(TelsarenType.Task, reference: t ?? throw new ArgumentNullException(nameof(t)));
    public static Value DateTime(DateTime d) => new(TelsarenType.DateTime, d.Ticks);
    public static Value DateValue(int day, int month, int year) => new(TelsarenType.Date, new DateTime(year, month, day).Ticks);
    public static Value TimeValue(int hours, int minutes, int seconds) => new(TelsarenType.Time, new TimeSpan(hours, minutes, seconds).Ticks);
    internal static Value Array(TelsarenArray a) => new(TelsarenType.Array, reference: a);
    internal static Value Class(TelsarenClass c) => new(TelsarenType.Class, reference: c);
    internal static Value Method(TelsarenClosure m) => new(TelsarenType.Method, reference: m);
    internal static Value Bytes(byte[] b) => new(TelsarenType.Bytes, reference: b);

    public bool IsNothing => Type == TelsarenType.Nothing;
    public bool IsObject => Type == TelsarenType.Object;
    public bool IsArray => Type == TelsarenType.Array;
    public bool IsClass => Type == TelsarenType.Class;
    public bool IsString => Type == TelsarenType.String;
    /// <summary>False for Nothing, False, zero and the empty string; true otherwise.</summary>
    public bool IsTruthy => Type switch
    {
        TelsarenType.Nothing => false,
        TelsarenType.Bool or TelsarenType.Int or TelsarenType.Colour => _bits != 0,
        TelsarenType.Double => _real != 0,
        TelsarenType.String => ((string)_ref!).Length != 0,
        _ => true,
    };

    public bool AsBool => Type == TelsarenType.Bool ? _bits != 0 : throw Mismatch("Boolean");
    public long AsInt => Type switch
    {
        TelsarenType.Int or TelsarenType.Colour => _bits,
        TelsarenType.Double when _real == Math.Floor(_real) && double.IsFinite(_real) => (long)_real,
        _ => throw Mismatch("Integer"),
    };
    public double AsDouble => Type switch
    {
        TelsarenType.Double => _real,
        TelsarenType.Int or TelsarenType.Colour => _bits,
        _ => throw Mismatch("Double"),
    };
    public string AsString => Type == TelsarenType.String ? (string)_ref! : throw Mismatch("String");
    /// <summary>A date, a time (on day one) or a date-time.</summary>
    public DateTime AsDateTime => Type is TelsarenType.Date or TelsarenType.Time or TelsarenType.DateTime ? new DateTime(_bits) : throw Mismatch("Date");
    public long AsColour => Type is TelsarenType.Colour or TelsarenType.Int ? _bits : throw Mismatch("Colour");
    public TelsarenInstance AsObject => _ref as TelsarenInstance ?? throw Mismatch("object");
    public TelsarenArray AsArray => _ref as TelsarenArray ?? throw Mismatch("array");
    public TelsarenClass AsClass => _ref as TelsarenClass ?? throw Mismatch("class");
    public TelsarenTask AsTask => _ref as TelsarenTask ?? throw Mismatch("Task");
    internal TelsarenClosure AsMethod => _ref as TelsarenClosure ?? throw Mismatch("method");

    public long ToLong() => Type == TelsarenType.Double ? (long)_real : AsInt;

    /// <summary>The bytes of a byte value or of an object (a MemoryBlock) that stores them.</summary>
    public byte[] AsByteArray() => _ref switch
    {
        byte[] bytes => bytes,
        TelsarenInstance instance when instance.TryGetField(HostClassNames.BytesField, out var stored) && stored._ref is byte[] bytes => bytes,
        _ => throw Mismatch("MemoryBlock"),
    };

    private RuntimeError Mismatch(string expected) =>
        new($"Expected {expected} but found {Type}.", Compiler.SourceLocation.None, ErrorCategory.TypeMismatch);

    public bool Equals(Value other) =>
        Type == other.Type && _bits == other._bits && _real.Equals(other._real) &&
        (_ref is string text ? text == other._ref as string : ReferenceEquals(_ref, other._ref));

    public override bool Equals(object? obj) => obj is Value other && Equals(other);
    public override int GetHashCode() => HashCode.Combine(Type, _bits, _real, _ref is string text ? text.GetHashCode() : _ref?.GetHashCode() ?? 0);
    public static bool operator ==(Value left, Value right) => left.Equals(right);
    public static bool operator !=(Value left, Value right) => !left.Equals(right);

    public override string ToString() => Type switch
    {
        TelsarenType.Nothing => "Nothing",
        TelsarenType.Bool => _bits != 0 ? "True" : "False",
        TelsarenType.Int => _bits.ToString(CultureInfo.InvariantCulture),
        TelsarenType.Double => _real.ToString(CultureInfo.InvariantCulture),
        TelsarenType.String => (string)_ref!,
        TelsarenType.Colour => "&h" + _bits.ToString("X8", CultureInfo.InvariantCulture),
        TelsarenType.Date => new DateTime(_bits).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
        TelsarenType.Time => new TimeSpan(_bits).ToString("c", CultureInfo.InvariantCulture),
        TelsarenType.DateTime => new DateTime(_bits).ToString("s", CultureInfo.InvariantCulture),
        TelsarenType.Object => ((TelsarenInstance)_ref!).Class.Name,
        TelsarenType.Array => $"Array({((TelsarenArray)_ref!).Count})",
        TelsarenType.Class => ((TelsarenClass)_ref!).Name,
        TelsarenType.Task => $"Task({((TelsarenTask)_ref!).State})",
        TelsarenType.Method => ((TelsarenClosure)_ref!).Function.Name,
        _ => $"Bytes({((byte[])_ref!).Length})",
    };
}
