// Stand-in for the Java side of Mono.Android (Java.Lang, Java.IO, Java.Text, Java.Util, Java.Math): the
// few JDK classes the Android head calls, done with .NET types. No Java VM runs on the stand-in host.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>
    /// Base of every Java peer. Each instance gets a non-zero handle while alive (zero once disposed), and
    /// GetObject finds the live instance again from its handle, as the JNI bridge does.
    /// </summary>
    public class Object : IJavaObject, IDisposable
    {
        static long _lastHandle;
        static readonly ConcurrentDictionary<IntPtr, WeakReference<Object>> Peers = new ConcurrentDictionary<IntPtr, WeakReference<Object>>();

        public Object()
        {
            var handle = Interlocked.Increment(ref _lastHandle);
            Handle = new IntPtr(handle);
            Peers[Handle] = new WeakReference<Object>(this);
            // Peers collected without Dispose leave dead entries; sweep them now and then.
            if (handle % 4096 == 0)
                foreach (var entry in Peers)
                    if (!entry.Value.TryGetTarget(out _)) Peers.TryRemove(entry.Key, out _);
        }

        public IntPtr Handle { get; private set; }

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
            => GetObject<T>(handle, transfer);

        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
        {
            if (handle == IntPtr.Zero || !Peers.TryGetValue(handle, out var weak) || !weak.TryGetTarget(out var peer))
                return null;
            return peer as T;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (Handle == IntPtr.Zero)
                return;
            Peers.TryRemove(Handle, out _);
            Handle = IntPtr.Zero;
        }
    }

    /// <summary>java.lang.Class, as named by a type.</summary>
    public sealed class Class : Object
    {
        public Class(Type type) { Type = type; }
        public Type Type { get; }
    }

    public interface ICharSequence : IJavaObject
    {
        char CharAt(int index);
        int Length();
    }

    public static class JavaSystem
    {
        /// <summary>Milliseconds since 1970-01-01 UTC.</summary>
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}

namespace Java.IO
{
    /// <summary>java.io.File over a path of the host's file system.</summary>
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        /// <summary>Every file the host can read stays readable; answers whether the file is there.</summary>
        public bool SetReadable(bool readable, bool ownerOnly) => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);

        public override string ToString() => Path;
    }
}

namespace Java.Math
{
    /// <summary>java.math.BigDecimal, as a .NET decimal.</summary>
    public class BigDecimal : Java.Lang.Object
    {
        public BigDecimal(double value) { Value = (decimal)value; }
        public decimal Value { get; }
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }
}

namespace Java.Util
{
    /// <summary>java.util.Date: milliseconds since 1970-01-01 UTC.</summary>
    public class Date : Java.Lang.Object
    {
        public Date() : this(Java.Lang.JavaSystem.CurrentTimeMillis()) { }
        public Date(long milliseconds) { Time = milliseconds; }
        public long Time { get; set; }
        internal DateTimeOffset ToUtc() => DateTimeOffset.FromUnixTimeMilliseconds(Time);
    }

    public class Calendar : Java.Lang.Object
    {
        /// <summary>A calendar set to now.</summary>
        public static Calendar Instance => new Calendar { Time = new Date() };
        public Date Time { get; set; }
    }

    /// <summary>java.util.Locale over a .NET culture.</summary>
    public class Locale : Java.Lang.Object
    {
        public Locale(CultureInfo culture) { Culture = culture; }
        public CultureInfo Culture { get; }
        public static Locale Default => new Locale(CultureInfo.CurrentCulture);
        /// <summary>Java's form: language_COUNTRY, e.g. en_US.</summary>
        public override string ToString() => Culture.Name.Replace('-', '_');
    }

    public class TimeZone : Java.Lang.Object
    {
        readonly TimeZoneInfo _zone;
        TimeZone(TimeZoneInfo zone) { _zone = zone; }
        public static TimeZone Default => new TimeZone(TimeZoneInfo.Local);
        public string ID => _zone.Id;
        /// <summary>The zone's offset from UTC in milliseconds at the given instant.</summary>
        public int GetOffset(long date) => (int)_zone.GetUtcOffset(DateTimeOffset.FromUnixTimeMilliseconds(date)).TotalMilliseconds;
    }

    /// <summary>java.util.Currency: an ISO 4217 code and the symbol the host's cultures give it.</summary>
    public class Currency : Java.Lang.Object
    {
        Currency(string code, string symbol) { CurrencyCode = code; Symbol = symbol; }
        public string CurrencyCode { get; }
        public string Symbol { get; }

        public static Currency GetInstance(string currencyCode)
        {
            if (currencyCode == null) throw new ArgumentNullException(nameof(currencyCode));
            var region = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                .Select(c => { try { return new RegionInfo(c.Name); } catch (ArgumentException) { return null; } })
                .FirstOrDefault(r => r != null && string.Equals(r.ISOCurrencySymbol, currencyCode, StringComparison.OrdinalIgnoreCase));
            if (region == null) throw new ArgumentException("Unknown currency code: " + currencyCode, nameof(currencyCode));
            return new Currency(region.ISOCurrencySymbol, region.CurrencySymbol);
        }
    }
}

namespace Java.Text
{
    /// <summary>java.text.DateFormat: formats a Date in the host's local time by a Java pattern.</summary>
    public abstract class DateFormat : Java.Lang.Object
    {
        protected DateFormat(string pattern, CultureInfo culture) { Pattern = pattern; Culture = culture; }
        protected string Pattern { get; }
        protected CultureInfo Culture { get; }

        public string Format(Java.Util.Date date) => FormatPattern(Pattern, date.ToUtc().ToLocalTime(), Culture);

        /// <summary>Java pattern letters (y M d E H h m s S a Z z) with quoted literals.</summary>
        internal static string FormatPattern(string pattern, DateTimeOffset value, CultureInfo culture)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < pattern.Length;)
            {
                char c = pattern[i];
                if (c == '\'')
                {
                    int end = pattern.IndexOf('\'', i + 1);
                    if (end < 0) end = pattern.Length;
                    sb.Append(end == i + 1 ? "'" : pattern.Substring(i + 1, end - i - 1));
                    i = end + 1;
                    continue;
                }
                int n = 1;
                while (i + n < pattern.Length && pattern[i + n] == c) n++;
                var dt = value.DateTime;
                switch (c)
                {
                    case 'y': sb.Append(n == 2 ? dt.ToString("yy", culture) : dt.Year.ToString(culture)); break;
                    case 'M': sb.Append(n >= 4 ? dt.ToString("MMMM", culture) : n == 3 ? dt.ToString("MMM", culture) : dt.Month.ToString(culture).PadLeft(n, '0')); break;
                    case 'd': sb.Append(dt.Day.ToString(culture).PadLeft(n, '0')); break;
                    case 'E': sb.Append(n >= 4 ? dt.ToString("dddd", culture) : dt.ToString("ddd", culture)); break;
                    case 'H': sb.Append(dt.Hour.ToString(culture).PadLeft(n, '0')); break;
                    case 'h': sb.Append((dt.Hour % 12 == 0 ? 12 : dt.Hour % 12).ToString(culture).PadLeft(n, '0')); break;
                    case 'm': sb.Append(dt.Minute.ToString(culture).PadLeft(n, '0')); break;
                    case 's': sb.Append(dt.Second.ToString(culture).PadLeft(n, '0')); break;
                    case 'S': sb.Append(dt.Millisecond.ToString(culture).PadLeft(n, '0')); break;
                    case 'a': sb.Append(dt.Hour < 12 ? culture.DateTimeFormat.AMDesignator : culture.DateTimeFormat.PMDesignator); break;
                    case 'Z':
                        var off = value.Offset;
                        sb.Append(off < TimeSpan.Zero ? '-' : '+').Append(System.Math.Abs(off.Hours).ToString("00")).Append(System.Math.Abs(off.Minutes).ToString("00"));
                        break;
                    case 'z': sb.Append(TimeZoneInfo.Local.IsDaylightSavingTime(value) ? TimeZoneInfo.Local.DaylightName : TimeZoneInfo.Local.StandardName); break;
                    default: sb.Append(c, n); break;
                }
                i += n;
            }
            return sb.ToString();
        }

        /// <summary>A .NET date/time format turned into the Java pattern that gives the same text.</summary>
        internal static string FromDotNetPattern(string dotNet)
        {
            var sb = new StringBuilder();
            foreach (char c in dotNet)
            {
                switch (c)
                {
                    case 't': if (sb.Length == 0 || sb[sb.Length - 1] != 'a') sb.Append('a'); break;
                    case 'f': sb.Append('S'); break;
                    case 'g': break;
                    case '"': sb.Append('\''); break;
                    default: sb.Append(c); break;
                }
            }
            // .NET "ddd"/"dddd" are weekday names, Java's are "EEE"/"EEEE".
            return sb.ToString().Replace("dddd", "EEEE").Replace("ddd", "EEE");
        }
    }

    public class SimpleDateFormat : DateFormat
    {
        public SimpleDateFormat(string pattern) : base(pattern, CultureInfo.CurrentCulture) { }
        internal SimpleDateFormat(string pattern, CultureInfo culture) : base(pattern, culture) { }
    }

    /// <summary>java.text.NumberFormat for currency amounts in a locale's layout.</summary>
    public class NumberFormat : Java.Lang.Object
    {
        readonly CultureInfo _culture;
        NumberFormat(CultureInfo culture) { _culture = culture; }

        public Java.Util.Currency Currency { get; set; }

        public static NumberFormat GetCurrencyInstance(Java.Util.Locale locale) => new NumberFormat(locale.Culture);

        public string Format(double value)
        {
            var format = (NumberFormatInfo)_culture.NumberFormat.Clone();
            if (Currency != null) format.CurrencySymbol = Currency.Symbol;
            return value.ToString("C", format);
        }
    }

    public class DecimalFormatSymbols : Java.Lang.Object
    {
        readonly CultureInfo _culture;
        DecimalFormatSymbols(CultureInfo culture) { _culture = culture; }
        public static DecimalFormatSymbols Instance => new DecimalFormatSymbols(CultureInfo.CurrentCulture);
        public char DecimalSeparator => _culture.NumberFormat.NumberDecimalSeparator[0];
    }
}
