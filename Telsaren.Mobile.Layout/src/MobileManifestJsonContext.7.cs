/*
 * Builds System.Text.Json metadata for the row projection, row sizing, section text and toolbar
 * action types, so that JsonSerializer can read and write them through this context. Each Create_
 * method first lets a converter registered at run time on the options take over. Otherwise it
 * joins property metadata, constructor-parameter metadata, a creator delegate and a direct-write
 * handler into one JsonTypeInfo. The serialize handlers nest: the projection handler writes its
 * Sizing through the sizing handler on the same Utf8JsonWriter. The public properties fetch each
 * type's metadata from Options once and keep it in a backing field.
 */
#pragma warning disable CS8765, CS8767, CS8602

namespace Telsaren.Mobile.Layout;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

internal partial class MobileManifestJsonContext : JsonSerializerContext, IJsonTypeInfoResolver
{
    /// <summary>
    /// Returns the metadata for MobileRowProjection. When the options supply a custom converter for
    /// the type, that info is used as is and the object description below is skipped. Otherwise the
    /// type is described as an object built through its three-argument constructor.
    /// </summary>
    private JsonTypeInfo<MobileRowProjection> Create_MobileRowProjection(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<MobileRowProjection>(options, out JsonTypeInfo<MobileRowProjection> jsonTypeInfo))
        {
            // ObjectCreator is null, so there is no parameterless path and deserialization has to
            // go through the parameterized creator. Its args indexes 0, 1 and 2 must line up with
            // the Position values in MobileRowProjectionCtorParamInit; a mismatch would make the
            // Guid or list casts fail.
            JsonObjectInfoValues<MobileRowProjection> objectInfo = new()
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new MobileRowProjection((Guid)args[0], (IReadOnlyList<Guid>)args[1], (MobileRowSizing)args[2]),
                PropertyMetadataInitializer = _ => MobileRowProjectionPropInit(options),
                ConstructorParameterMetadataInitializer = MobileRowProjectionCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(MobileRowProjection).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, [typeof(Guid), typeof(IReadOnlyList<Guid>), typeof(MobileRowSizing)])!,
                SerializeHandler = MobileRowProjectionSerializeHandler
            };

            // NumberHandling set to null leaves number handling to whatever the options define,
            // with no override for this type.
            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<MobileRowProjection>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        // This runs on both branches, so converter-based info is also marked as coming from this
        // context.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Builds the Id, ChildIds and Sizing property descriptions in that order, which is the order
    /// the metadata-driven writer emits them. Every setter throws because the properties are
    /// init-only. Reading is meant to supply their values as constructor arguments matched by name.
    /// </summary>
    private static JsonPropertyInfo[] MobileRowProjectionPropInit(JsonSerializerOptions options)
    {
        JsonPropertyInfo[] properties = new JsonPropertyInfo[3];

        JsonPropertyInfoValues<Guid> info0 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileRowProjection),
            Converter = null,
            Getter = static obj => ((MobileRowProjection)obj).Id,
            Setter = static (obj, value) => { throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."); },
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Id",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(MobileRowProjection).GetProperty("Id", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(Guid), global::System.Array.Empty<Type>(), null)!
        };
        // Id is a non-nullable Guid, so it needs no nullability flags, unlike the two
        // reference-typed properties after it.
        properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

        JsonPropertyInfoValues<IReadOnlyList<Guid>> info1 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileRowProjection),
            Converter = null,
            Getter = static obj => ((MobileRowProjection)obj).ChildIds,
            Setter = static (obj, value) => { throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."); },
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "ChildIds",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(MobileRowProjection).GetProperty("ChildIds", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(IReadOnlyList<Guid>), global::System.Array.Empty<Type>(), null)!
        };
        properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);
        // Marking ChildIds non-nullable for both get and set means that, when the options respect
        // nullable annotations, a null list on write or a JSON null on read is rejected instead of
        // passed through.
        properties[1].IsGetNullable = false;
        properties[1].IsSetNullable = false;

        JsonPropertyInfoValues<MobileRowSizing> info2 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileRowProjection),
            Converter = null,
            Getter = static obj => ((MobileRowProjection)obj).Sizing,
            Setter = static (obj, value) => { throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."); },
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Sizing",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(MobileRowProjection).GetProperty("Sizing", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(MobileRowSizing), global::System.Array.Empty<Type>(), null)!
        };
        properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);
        // Sizing gets the same non-null rule as ChildIds, so a row must carry a sizing object
        // whenever nullable annotations are enforced.
        properties[2].IsGetNullable = false;
        properties[2].IsSetNullable = false;

        return properties;
    }

    /// <summary>
    /// Writes a projection straight to the writer without walking the property metadata, giving
    /// {"Id":"…","ChildIds":[…],"Sizing":{…}}. The PropName_ values supply the property names, and
    /// each nested value is written by its own handler.
    /// </summary>
    private void MobileRowProjectionSerializeHandler(Utf8JsonWriter writer, MobileRowProjection value)
    {
        // A null projection becomes the JSON literal null instead of an empty object, so a reader
        // sees no object at all.
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        // Utf8JsonWriter writes a Guid as its hyphenated 36-character text form inside a JSON
        // string.
        writer.WriteString(PropName_Id, value.Id);
        // The property name is written here, so the list handler only has to write the array value
        // itself.
        writer.WritePropertyName(PropName_ChildIds);
        IReadOnlyListGuidSerializeHandler(writer, value.ChildIds);
        writer.WritePropertyName(PropName_Sizing);
        // The nested sizing handler writes JSON null itself if Sizing is null, so no check is
        // needed here.
        MobileRowSizingSerializeHandler(writer, value.Sizing);
        writer.WriteEndObject();
    }

    /// <summary>
    /// Describes the three constructor parameters. Names match the property names so that JSON
    /// members bind to them, and each Position equals the args index used by the creator. None has
    /// a default, so a member missing from the JSON is not filled from a declared default.
    /// </summary>
    private static JsonParameterInfoValues[] MobileRowProjectionCtorParamInit() => new JsonParameterInfoValues[]
    {
        new()
        {
            Name = "Id",
            ParameterType = typeof(Guid),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
        },
        new()
        {
            Name = "ChildIds",
            ParameterType = typeof(IReadOnlyList<Guid>),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
        },
        new()
        {
            Name = "Sizing",
            ParameterType = typeof(MobileRowSizing),
            Position = 2,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
        }
    };

    /// <summary>
    /// Returns the metadata for MobileRowSizing. Its creator calls the parameterless constructor
    /// and then assigns Columns, ChildSpacing and LineSpacing from args as an object initializer,
    /// rather than passing them to a real constructor. The attribute provider therefore looks up
    /// the parameterless constructor.
    /// </summary>
    private JsonTypeInfo<MobileRowSizing> Create_MobileRowSizing(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<MobileRowSizing>(options, out JsonTypeInfo<MobileRowSizing> jsonTypeInfo))
        {
            JsonObjectInfoValues<MobileRowSizing> objectInfo = new()
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new MobileRowSizing(){ Columns = (int?)args[0], ChildSpacing = (double)args[1], LineSpacing = (double)args[2] },
                PropertyMetadataInitializer = _ => MobileRowSizingPropInit(options),
                ConstructorParameterMetadataInitializer = MobileRowSizingCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(MobileRowSizing).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, global::System.Array.Empty<Type>())!,
                SerializeHandler = MobileRowSizingSerializeHandler
            };

            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<MobileRowSizing>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Builds four property descriptions. Columns, ChildSpacing and LineSpacing are init-only and
    /// are filled through the creator's initializer. IsDefault is written but has no setter, so it
    /// cannot be set from JSON.
    /// </summary>
    private static JsonPropertyInfo[] MobileRowSizingPropInit(JsonSerializerOptions options)
    {
        JsonPropertyInfo[] properties = new JsonPropertyInfo[4];

        JsonPropertyInfoValues<int?> info0 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileRowSizing),
            Converter = null,
            Getter = static obj => ((MobileRowSizing)obj).Columns,
            Setter = static (obj, value) => { throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."); },
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Columns",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(MobileRowSizing).GetProperty("Columns", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(int?), global::System.Array.Empty<Type>(), null)!
        };
        // Columns is a nullable int, so JSON null is a valid value for it and no nullability flags
        // are set.
        properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);

        JsonPropertyInfoValues<double> info1 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileRowSizing),
            Converter = null,
            Getter = static obj => ((MobileRowSizing)obj).ChildSpacing,
            Setter = static (obj, value) => { throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."); },
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "ChildSpacing",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(MobileRowSizing).GetProperty("ChildSpacing", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(double), global::System.Array.Empty<Type>(), null)!
        };
        // ChildSpacing is a plain double with no per-property number handling, so it follows the
        // options' rules for numbers.
        properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);

        JsonPropertyInfoValues<double> info2 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileRowSizing),
            Converter = null,
            Getter = static obj => ((MobileRowSizing)obj).LineSpacing,
            Setter = static (obj, value) => { throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."); },
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "LineSpacing",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(MobileRowSizing).GetProperty("LineSpacing", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(double), global::System.Array.Empty<Type>(), null)!
        };
        properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2);

        // IsDefault has a null Setter, so it is output-only: it appears in written JSON and is not
        // taken from input.
        JsonPropertyInfoValues<bool> info3 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileRowSizing),
            Converter = null,
            Getter = static obj => ((MobileRowSizing)obj).IsDefault,
            Setter = null,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "IsDefault",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(MobileRowSizing).GetProperty("IsDefault", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(bool), global::System.Array.Empty<Type>(), null)!
        };
        properties[3] = JsonMetadataServices.CreatePropertyInfo(options, info3);

        return properties;
    }

    /// <summary>
    /// Writes a sizing object directly. For example, Columns null, ChildSpacing 8 and LineSpacing 4
    /// produce {"Columns":null,"ChildSpacing":8,"LineSpacing":4,"IsDefault":…}, with IsDefault
    /// written as true or false.
    /// </summary>
    private void MobileRowSizingSerializeHandler(Utf8JsonWriter writer, MobileRowSizing value)
    {
        // A null sizing is written as the JSON literal null, which is also how the projection
        // handler writes a row without sizing.
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        writer.WritePropertyName(PropName_Columns);
        // Columns is written through JsonSerializer with the NullableInt32 metadata, so a missing
        // value becomes null and a present one a plain number.
        JsonSerializer.Serialize(writer, value.Columns, NullableInt32);
        // Utf8JsonWriter throws on NaN or infinite doubles instead of writing them, so such a
        // spacing value ends serialization with an exception.
        writer.WriteNumber(PropName_ChildSpacing, value.ChildSpacing);
        writer.WriteNumber(PropName_LineSpacing, value.LineSpacing);
        writer.WriteBoolean(PropName_IsDefault, value.IsDefault);
        writer.WriteEndObject();
    }

    /// <summary>
    /// IsMemberInitializer marks these three as initializer assignments, not constructor arguments.
    /// Positions 0 to 2 match the args indexes in the creator. Only Columns is nullable; a JSON
    /// null for either double cannot be converted and fails reading.
    /// </summary>
    private static JsonParameterInfoValues[] MobileRowSizingCtorParamInit() => new JsonParameterInfoValues[]
    {
        new()
        {
            Name = "Columns",
            ParameterType = typeof(int?),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = true,
            IsMemberInitializer = true,
        },
        new()
        {
            Name = "ChildSpacing",
            ParameterType = typeof(double),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
            IsMemberInitializer = true,
        },
        new()
        {
            Name = "LineSpacing",
            ParameterType = typeof(double),
            Position = 2,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
            IsMemberInitializer = true,
        }
    };

    /// <summary>
    /// Asks the options for the MobileRowSizing metadata on first access and keeps the cast result
    /// in _MobileRowSizing. Later calls return the stored instance without another lookup.
    /// </summary>
    public JsonTypeInfo<MobileRowSizing> MobileRowSizing => _MobileRowSizing ??= (JsonTypeInfo<MobileRowSizing>)Options.GetTypeInfo(typeof(MobileRowSizing));

    /// <summary>
    /// Returns the metadata for MobileSectionText, built through its two-string constructor with
    /// Header at index 0 and Footer at index 1. A custom converter on the options takes over the
    /// same way as for the other types.
    /// </summary>
    private JsonTypeInfo<MobileSectionText> Create_MobileSectionText(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<MobileSectionText>(options, out JsonTypeInfo<MobileSectionText> jsonTypeInfo))
        {
            JsonObjectInfoValues<MobileSectionText> objectInfo = new()
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new MobileSectionText((string)args[0], (string)args[1]),
                PropertyMetadataInitializer = _ => MobileSectionTextPropInit(options),
                ConstructorParameterMetadataInitializer = MobileSectionTextCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(MobileSectionText).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, [typeof(string), typeof(string)])!,
                SerializeHandler = MobileSectionTextSerializeHandler
            };

            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<MobileSectionText>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Describes Header and Footer. Both are init-only strings marked non-nullable for get and set.
    /// </summary>
    private static JsonPropertyInfo[] MobileSectionTextPropInit(JsonSerializerOptions options)
    {
        JsonPropertyInfo[] properties = new JsonPropertyInfo[2];

        JsonPropertyInfoValues<string> info0 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileSectionText),
            Converter = null,
            Getter = static obj => ((MobileSectionText)obj).Header,
            Setter = static (obj, value) => { throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."); },
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Header",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(MobileSectionText).GetProperty("Header", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<Type>(), null)!
        };
        properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0);
        // With nullable annotations enforced by the options, a null Header is refused both when
        // writing and when reading.
        properties[0].IsGetNullable = false;
        properties[0].IsSetNullable = false;

        JsonPropertyInfoValues<string> info1 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileSectionText),
            Converter = null,
            Getter = static obj => ((MobileSectionText)obj).Footer,
            Setter = static (obj, value) => { throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."); },
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Footer",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(MobileSectionText).GetProperty("Footer", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<Type>(), null)!
        };
        properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1);
        properties[1].IsGetNullable = false;
        properties[1].IsSetNullable = false;

        return properties;
    }

    /// <summary>
    /// Writes {"Header":…,"Footer":…} directly. Utf8JsonWriter.WriteString writes a null string as
    /// the JSON literal null, so this direct path does not check the non-null flags set above.
    /// </summary>
    private void MobileSectionTextSerializeHandler(Utf8JsonWriter writer, MobileSectionText value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        writer.WriteString(PropName_Header, value.Header);
        writer.WriteString(PropName_Footer, value.Footer);
        writer.WriteEndObject();
    }

    /// <summary>
    /// Both parameters have HasDefaultValue set, so a JSON object that leaves out Header or Footer
    /// still builds a section text: the DefaultValue shown here is passed to the constructor
    /// instead of reading failing.
    /// </summary>
    private static JsonParameterInfoValues[] MobileSectionTextCtorParamInit() => new JsonParameterInfoValues[]
    {
        new()
        {
            Name = "Header",
            ParameterType = typeof(string),
            Position = 0,
            HasDefaultValue = true,
            DefaultValue = "",
            IsNullable = false,
        },
        new()
        {
            Name = "Footer",
            ParameterType = typeof(string),
            Position = 1,
            HasDefaultValue = true,
            DefaultValue = "",
            IsNullable = false,
        }
    };

    /// <summary>
    /// Lazily fetches and keeps the section text metadata, the same way as the sizing accessor.
    /// </summary>
    public JsonTypeInfo<MobileSectionText> MobileSectionText => _MobileSectionText ??= (JsonTypeInfo<MobileSectionText>)Options.GetTypeInfo(typeof(MobileSectionText));

    /// <summary>
    /// Lazily fetches and keeps the toolbar action metadata. It comes from Options the same way as
    /// the accessors above, so its place ahead of Create_MobileToolbarAction has no effect.
    /// </summary>
    public JsonTypeInfo<MobileToolbarAction> MobileToolbarAction => _MobileToolbarAction ??= (JsonTypeInfo<MobileToolbarAction>)Options.GetTypeInfo(typeof(MobileToolbarAction));

    /// <summary>
    /// Returns the metadata for MobileToolbarAction. Deserialization passes three strings, args 0
    /// to 2, to its constructor, and writing uses MobileToolbarActionSerializeHandler. A custom
    /// converter on the options is used instead when one is present.
    /// </summary>
    private JsonTypeInfo<MobileToolbarAction> Create_MobileToolbarAction(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<MobileToolbarAction>(options, out JsonTypeInfo<MobileToolbarAction> jsonTypeInfo))
        {
            JsonObjectInfoValues<MobileToolbarAction> objectInfo = new()
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new MobileToolbarAction((string)args[0], (string)args[1], (string)args[2]),
                PropertyMetadataInitializer = _ => MobileToolbarActionPropInit(options),
                ConstructorParameterMetadataInitializer = MobileToolbarActionCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(MobileToolbarAction).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, [typeof(string), typeof(string), typeof(string)])!,
                SerializeHandler = MobileToolbarActionSerializeHandler
            };

            // As with the other types, a null NumberHandling defers to the options' number rules.
            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<MobileToolbarAction>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        // As in the other Create_ methods, the info is tagged with this context on both the
        // converter path and the object path before it is returned.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
}
