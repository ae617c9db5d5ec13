using System;
using System.Globalization;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

/// <summary>
/// JSON to model and back, safe number parsing, and the time and number texts shown on screen.
/// Server times are epoch milliseconds.
/// </summary>
public static class MzConverter
{
    static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    // Collections in the JSON replace the model's initial ones instead of being appended to them;
    // date-like strings stay strings; a null leaves the member at its initial value.
    static readonly JsonSerializerSettings readSettings = new JsonSerializerSettings
    {
        ObjectCreationHandling = ObjectCreationHandling.Replace,
        DateParseHandling = DateParseHandling.None,
        MissingMemberHandling = MissingMemberHandling.Ignore,
        NullValueHandling = NullValueHandling.Ignore,
        Converters = { new LenientValueConverter() },
        Error = SkipMemberError
    };

    static readonly JsonSerializerSettings writeSettings = new JsonSerializerSettings
    {
        ContractResolver = new DataMembersResolver(),
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        DateParseHandling = DateParseHandling.None,
        Error = SkipMemberError
    };

    #region JSON

    /// <summary>
    /// Tolerant as the server's JSON needs: a missing member keeps its initial value, a number or
    /// text of the wrong kind is converted (or gives 0), a member of the wrong shape is skipped.
    /// Text that is not JSON, or not of the shape of T, gives default(T).
    /// </summary>
    public static T JsonToObject<T>(this string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            return default(T);
        }
        try
        {
            return JsonConvert.DeserializeObject<T>(json, readSettings);
        }
        catch (Exception e)
        {
            if (DebugManager.staticScript != null)
            {
                DebugManager.staticScript.DebugLogError("JsonToObject<" + typeof(T).Name + ">: " + e.Message);
            }
            return default(T);
        }
    }

    /// <summary>
    /// Writes fields and stored properties; computed read-only properties and engine objects are
    /// left out.
    /// </summary>
    public static string ToJson<T>(T obj)
    {
        return JsonConvert.SerializeObject(obj, Formatting.None, writeSettings);
    }

    static void SkipMemberError(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs args)
    {
        if (args.CurrentObject != null && args.ErrorContext.Member != null)
        {
            LogWarning("JSON member " + args.ErrorContext.Path + " skipped: " + args.ErrorContext.Error.Message);
            args.ErrorContext.Handled = true;
        }
    }

    static void LogWarning(string message)
    {
        if (DebugManager.staticScript != null)
        {
            DebugManager.staticScript.DebugLogWarning(message);
        }
    }

    /// <summary>
    /// Reads numbers, booleans and strings into each other as far as the value allows (1.7 into an
    /// int gives 1, "12" gives 12, 5 into a string gives "5"); an object or array read into a
    /// string keeps its JSON text; anything else gives the type's default.
    /// </summary>
    class LenientValueConverter : JsonConverter
    {
        public override bool CanWrite
        {
            get { return false; }
        }

        public override bool CanConvert(Type objectType)
        {
            Type type = Nullable.GetUnderlyingType(objectType) ?? objectType;
            return type == typeof(string) || type == typeof(decimal)
                || (type.IsPrimitive && type != typeof(char) && type != typeof(IntPtr) && type != typeof(UIntPtr));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            string path = reader.Path;
            JToken token;
            switch (reader.TokenType)
            {
                case JsonToken.Integer:
                case JsonToken.Float:
                case JsonToken.String:
                case JsonToken.Boolean:
                case JsonToken.Null:
                case JsonToken.Undefined:
                    token = new JValue(reader.Value);
                    break;
                default:
                    token = JToken.Load(reader);
                    break;
            }
            Type type = Nullable.GetUnderlyingType(objectType) ?? objectType;
            bool canBeNull = type != objectType || !type.IsValueType;
            if (token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
            {
                return canBeNull ? null : Activator.CreateInstance(type);
            }
            JValue value = token as JValue;
            if (type == typeof(string))
            {
                if (token.Type == JTokenType.String)
                {
                    return (string)value.Value;
                }
                if (token.Type == JTokenType.Float)
                {
                    return Convert.ToDouble(value.Value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture);
                }
                if (token.Type == JTokenType.Integer)
                {
                    return Convert.ToString(value.Value, CultureInfo.InvariantCulture);
                }
                return token.ToString(Formatting.None);
            }
            try
            {
                if (type == typeof(bool))
                {
                    return ToBool(token);
                }
                if (type == typeof(double) || type == typeof(float))
                {
                    return Convert.ChangeType(ToDouble(token), type, CultureInfo.InvariantCulture);
                }
                decimal number;
                if (value == null || !ToDecimal(value, out number))
                {
                    throw new FormatException("not a number: " + token.ToString(Formatting.None));
                }
                if (type == typeof(decimal))
                {
                    return number;
                }
                return Convert.ChangeType(decimal.Truncate(number), type, CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                LogWarning("JSON value " + path + " skipped: " + e.Message);
                return canBeNull ? null : Activator.CreateInstance(type);
            }
        }

        static double ToDouble(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Integer:
                case JTokenType.Float:
                    return Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture);
                case JTokenType.Boolean:
                    return (bool)token ? 1 : 0;
                case JTokenType.String:
                    double d;
                    if (double.TryParse(((string)token).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    {
                        return d;
                    }
                    break;
            }
            throw new FormatException("not a number: " + token.ToString(Formatting.None));
        }

        static bool ToBool(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Boolean:
                    return (bool)token;
                case JTokenType.Integer:
                case JTokenType.Float:
                    return Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture) != 0;
                case JTokenType.String:
                    string text = ((string)token).Trim();
                    return text.Equals("true", StringComparison.OrdinalIgnoreCase) || text == "1";
                default:
                    throw new FormatException("not a boolean: " + token.ToString(Formatting.None));
            }
        }

        static bool ToDecimal(JValue value, out decimal number)
        {
            switch (value.Type)
            {
                case JTokenType.Integer:
                case JTokenType.Float:
                    number = Convert.ToDecimal(value.Value, CultureInfo.InvariantCulture);
                    return true;
                case JTokenType.Boolean:
                    number = (bool)value.Value ? 1 : 0;
                    return true;
                case JTokenType.String:
                    string text = ((string)value.Value).Trim();
                    if (decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    {
                        return true;
                    }
                    double d;
                    if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    {
                        number = (decimal)d;
                        return true;
                    }
                    return false;
                default:
                    number = 0;
                    return false;
            }
        }
    }

    class DataMembersResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            if (typeof(UnityEngine.Object).IsAssignableFrom(property.PropertyType))
            {
                property.ShouldSerialize = o => false;
            }
            PropertyInfo info = member as PropertyInfo;
            if (info != null && !info.CanWrite && !IsStored(info))
            {
                property.ShouldSerialize = o => false;
            }
            return property;
        }

        // Auto-properties and the members of anonymous types have a compiler-made field.
        static bool IsStored(PropertyInfo info)
        {
            Type type = info.DeclaringType;
            if (type.Name.Contains("AnonymousType"))
            {
                return true;
            }
            return type.GetField("<" + info.Name + ">k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic) != null;
        }
    }

    #endregion

    #region Numbers

    /// <summary>
    /// Integer text, or decimal text truncated; anything else gives 0.
    /// </summary>
    public static int SafeConvertStringToInt(string value)
    {
        long result = SafeConvertStringToLong(value);
        return result >= int.MinValue && result <= int.MaxValue ? (int)result : 0;
    }

    public static long SafeConvertStringToLong(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return 0;
        }
        value = value.Trim();
        long result;
        if (long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
        {
            return result;
        }
        double d;
        if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && d >= long.MinValue && d <= long.MaxValue)
        {
            return (long)d;
        }
        return 0;
    }

    public static double SafeConvertStringToDouble(string value)
    {
        double result;
        if (!string.IsNullOrEmpty(value) && double.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
        {
            return result;
        }
        return 0;
    }

    /// <summary>
    /// 950 gives "950", 12500 "12.5K", 3400000 "3.4M", 2000000000 "2B".
    /// </summary>
    public static string DoubleToShortString(double value)
    {
        double abs = Math.Abs(value);
        if (abs >= 1e9)
        {
            return (value / 1e9).ToString("0.#", CultureInfo.InvariantCulture) + "B";
        }
        if (abs >= 1e6)
        {
            return (value / 1e6).ToString("0.#", CultureInfo.InvariantCulture) + "M";
        }
        if (abs >= 1e4)
        {
            return (value / 1e3).ToString("0.#", CultureInfo.InvariantCulture) + "K";
        }
        return Math.Round(value).ToString("0", CultureInfo.InvariantCulture);
    }

    #endregion

    #region Time

    public static DateTime TimeStampMillisecondsToDateTimeLocalTime(this double milliseconds)
    {
        return epoch.AddMilliseconds(milliseconds).ToLocalTime();
    }

    /// <summary>
    /// Epoch milliseconds of the time; a time without a kind counts as local.
    /// </summary>
    public static long DatetimeToUnixTime(DateTime time)
    {
        DateTime utc = time.Kind == DateTimeKind.Utc ? time : time.ToUniversalTime();
        return (long)(utc - epoch).TotalMilliseconds;
    }

    /// <summary>
    /// Start and end dates of an event, e.g. "20:00 15/09/2018".
    /// </summary>
    public static string EventTimeToString(DateTime time)
    {
        return time.ToString("HH:mm dd/MM/yyyy", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A countdown under a day as "hh:mm:ss", a longer one as "2 ngày 03:04:05".
    /// </summary>
    public static string TimeSpanToStringRemain1(TimeSpan time)
    {
        if (time <= TimeSpan.Zero)
        {
            return "00:00:00";
        }
        if (time.Days > 0)
        {
            return time.Days + " ngày " + Clock(time.Hours, time.Minutes, time.Seconds);
        }
        return Clock(time.Hours, time.Minutes, time.Seconds);
    }

    /// <summary>
    /// A countdown as "hh:mm:ss", the hours counting past a day (e.g. "27:00:00").
    /// </summary>
    public static string TimeSpanToStringRemain2(TimeSpan time)
    {
        if (time <= TimeSpan.Zero)
        {
            return "00:00:00";
        }
        return Clock((long)time.TotalHours, time.Minutes, time.Seconds);
    }

    /// <summary>
    /// A rough length in words for "about ..." texts: "2 ngày 3 giờ", "3 giờ 15 phút", "15 phút",
    /// "40 giây".
    /// </summary>
    public static string TimeSpanToStringRemain3(TimeSpan time)
    {
        if (time <= TimeSpan.Zero)
        {
            return "0 giây";
        }
        if (time.Days > 0)
        {
            return time.Days + " ngày" + (time.Hours > 0 ? " " + time.Hours + " giờ" : string.Empty);
        }
        if (time.Hours > 0)
        {
            return time.Hours + " giờ" + (time.Minutes > 0 ? " " + time.Minutes + " phút" : string.Empty);
        }
        if (time.Minutes > 0)
        {
            return time.Minutes + " phút";
        }
        return time.Seconds + " giây";
    }

    /// <summary>
    /// Milliseconds left until a server timestamp, as TimeSpanToStringRemain1 shows them.
    /// </summary>
    public static string UnixTimeStampToStringRemain(double milliseconds)
    {
        return TimeSpanToStringRemain1(FromMilliseconds(milliseconds));
    }

    /// <summary>
    /// A length in milliseconds as "mm:ss", or "hh:mm:ss" from one hour on.
    /// </summary>
    public static string TicksToString(long milliseconds)
    {
        TimeSpan time = FromMilliseconds(milliseconds);
        if (time.TotalHours >= 1)
        {
            return Clock((long)time.TotalHours, time.Minutes, time.Seconds);
        }
        return time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
    }

    /// <summary>
    /// Milliseconds left as "hh:mm:ss", with the days in front from one day on.
    /// </summary>
    public static string TicksToString2(long milliseconds)
    {
        return TimeSpanToStringRemain1(FromMilliseconds(milliseconds));
    }

    /// <summary>
    /// How long ago, e.g. "Vừa xong", "5 phút trước", "3 giờ trước", "2 ngày trước".
    /// </summary>
    public static string TimeSpanToStringAgo(TimeSpan time)
    {
        if (time.TotalMinutes < 1)
        {
            return "Vừa xong";
        }
        if (time.TotalHours < 1)
        {
            return (int)time.TotalMinutes + " phút trước";
        }
        if (time.TotalDays < 1)
        {
            return (int)time.TotalHours + " giờ trước";
        }
        if (time.TotalDays < 30)
        {
            return (int)time.TotalDays + " ngày trước";
        }
        if (time.TotalDays < 365)
        {
            return (int)(time.TotalDays / 30) + " tháng trước";
        }
        return (int)(time.TotalDays / 365) + " năm trước";
    }

    /// <summary>
    /// How long before the server clock (or this machine's, before the first sync) a timestamp in
    /// milliseconds lies.
    /// </summary>
    public static string StrTimeAgo(long milliseconds)
    {
        DateTime now = TimeServerController.StaticScript != null ? TimeServerController.StaticScript.Now : DateTime.Now;
        if (now == default(DateTime))
        {
            now = DateTime.Now;
        }
        return TimeSpanToStringAgo(now - TimeStampMillisecondsToDateTimeLocalTime(milliseconds));
    }

    static TimeSpan FromMilliseconds(double milliseconds)
    {
        if (double.IsNaN(milliseconds) || milliseconds <= 0)
        {
            return TimeSpan.Zero;
        }
        if (milliseconds >= TimeSpan.MaxValue.TotalMilliseconds)
        {
            return TimeSpan.MaxValue;
        }
        return TimeSpan.FromMilliseconds(milliseconds);
    }

    static string Clock(long hours, int minutes, int seconds)
    {
        return hours.ToString("00") + ":" + minutes.ToString("00") + ":" + seconds.ToString("00");
    }

    #endregion
}
