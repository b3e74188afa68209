/*
 * Supplies System.Text.Json metadata for MobileCompilationManifest and the layout types it
 * reaches, so they can be serialized without reflection over their members. Each public property
 * caches a JsonTypeInfo on first read, obtained through Options.GetTypeInfo. The Create_ methods
 * build that metadata. Value types get built-in converters. Object types get a constructor
 * delegate, lazily built property descriptors, constructor parameter descriptors and a serialize
 * handler that writes JSON straight to a Utf8JsonWriter. The class options reject any JSON
 * property that matches no member, and cap nesting depth at 32.
 */
#nullable enable
namespace Telsaren.Mobile.Layout;

using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using System.Reflection;

[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Text.Json.SourceGeneration", "10.0.14.37416")]
[global::System.Text.Json.Serialization.JsonSourceGenerationOptionsAttribute(MaxDepth = 32, UnmappedMemberHandling = global::System.Text.Json.Serialization.JsonUnmappedMemberHandling.Disallow)]
[JsonSerializable(typeof(MobileCompilationManifest))]
internal partial class MobileManifestJsonContext : global::System.Text.Json.Serialization.JsonSerializerContext, IJsonTypeInfoResolver
{
    /// <summary>
    /// Each field caches the metadata for the type in its name. Null means it has not been resolved
    /// yet.
    /// </summary>
    private JsonTypeInfo<bool>? _Boolean;
    private JsonTypeInfo<byte[]>? _ByteArray;
    private JsonTypeInfo<double>? _Double;
    private JsonTypeInfo<double?>? _NullableDouble;
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileColumnProjection>? _MobileColumnProjection;
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileColumnSizing>? _MobileColumnSizing;
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileCompilationManifest>? _MobileCompilationManifest;
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileControlBinding>? _MobileControlBinding;
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileControlSizing>? _MobileControlSizing;
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileExpanderProjection>? _MobileExpanderProjection;
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileExpanderSizing>? _MobileExpanderSizing;
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileHorizontalAlignment>? _MobileHorizontalAlignment;
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileImageReference>? _MobileImageReference;
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileImageVariantReference>? _MobileImageVariantReference;
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileLayoutGroupSize>? _MobileLayoutGroupSize;
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileLayoutRuntimeProjection>? _MobileLayoutRuntimeProjection;
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileLayoutSpacing>? _MobileLayoutSpacing;
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileNavigationNodeKind>? _MobileNavigationNodeKind;
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileNavigationProjection>? _MobileNavigationProjection;
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobilePageCompilationEntry>? _MobilePageCompilationEntry;
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobilePageTitleStyle>? _MobilePageTitleStyle;
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileResource>? _MobileResource;
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileRowProjection>? _MobileRowProjection;
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileRowSizing>? _MobileRowSizing;
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileSectionText>? _MobileSectionText;
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileToolbarAction>? _MobileToolbarAction;
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileToolbarPlacement>? _MobileToolbarPlacement;
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileWidthMode>? _MobileWidthMode;
    /// <summary>
    /// Collection metadata is cached apart from its element metadata. A Guid-keyed dictionary is
    /// written as a JSON object whose property names are the Guid strings.
    /// </summary>
    private JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<global::System.Guid, global::Telsaren.Mobile.Layout.MobileColumnProjection>>? _IReadOnlyDictionaryGuidMobileColumnProjection;
    private JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<global::System.Guid, global::Telsaren.Mobile.Layout.MobileControlSizing>>? _IReadOnlyDictionaryGuidMobileControlSizing;
    private JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<global::System.Guid, global::Telsaren.Mobile.Layout.MobileExpanderProjection>>? _IReadOnlyDictionaryGuidMobileExpanderProjection;
    private JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<global::System.Guid, global::Telsaren.Mobile.Layout.MobileRowProjection>>? _IReadOnlyDictionaryGuidMobileRowProjection;
    private JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileColumnProjection>>? _IReadOnlyListMobileColumnProjection;
    private JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileControlBinding>>? _IReadOnlyListMobileControlBinding;
    private JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileExpanderProjection>>? _IReadOnlyListMobileExpanderProjection;
    private JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileImageReference>>? _IReadOnlyListMobileImageReference;
    private JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileImageVariantReference>>? _IReadOnlyListMobileImageVariantReference;
    private JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileNavigationProjection>>? _IReadOnlyListMobileNavigationProjection;
    private JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobilePageCompilationEntry>>? _IReadOnlyListMobilePageCompilationEntry;
    private JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileResource>>? _IReadOnlyListMobileResource;
    private JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileRowProjection>>? _IReadOnlyListMobileRowProjection;
    private JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileToolbarAction>>? _IReadOnlyListMobileToolbarAction;
    private JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::System.Guid>>? _IReadOnlyListGuid;
    private JsonTypeInfo<global::System.Guid>? _Guid;
    private JsonTypeInfo<global::System.Guid?>? _NullableGuid;
    private JsonTypeInfo<int>? _Int32;
    private JsonTypeInfo<int?>? _NullableInt32;
    private JsonTypeInfo<string>? _String;

    /// <summary>
    /// Attribute provider factories use these flags to find public and non-public instance
    /// properties and constructors by reflection. Attributes are read only when the serializer asks
    /// for them.
    /// </summary>
    private const BindingFlags InstanceMemberBindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// The first read asks Options for the type info, which resolves through this context, and
    /// stores the result. Later reads return the same cached instance. The cast gives callers the
    /// strongly typed JsonTypeInfo&lt;T&gt;.
    /// </summary>
    public JsonTypeInfo<bool> Boolean => _Boolean ??= (JsonTypeInfo<bool>)Options.GetTypeInfo(typeof(bool));

    public JsonTypeInfo<byte[]> ByteArray => _ByteArray ??= (JsonTypeInfo<byte[]>)Options.GetTypeInfo(typeof(byte[]));

    public JsonTypeInfo<double> Double => _Double ??= (JsonTypeInfo<double>)Options.GetTypeInfo(typeof(double));

    /// <summary>
    /// Metadata for double? is resolved separately from double because it uses a different
    /// converter.
    /// </summary>
    public JsonTypeInfo<double?> NullableDouble => _NullableDouble ??= (JsonTypeInfo<double?>)Options.GetTypeInfo(typeof(double?));

    public JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileColumnProjection> MobileColumnProjection => _MobileColumnProjection ??= (JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileColumnProjection>)Options.GetTypeInfo(typeof(global::Telsaren.Mobile.Layout.MobileColumnProjection));

    public JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileColumnSizing> MobileColumnSizing => _MobileColumnSizing ??= (JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileColumnSizing>)Options.GetTypeInfo(typeof(global::Telsaren.Mobile.Layout.MobileColumnSizing));

    /// <summary>
    /// The same shape recurs in every Create_ method below: a converter found by
    /// TryGetTypeInfoForRuntimeCustomConverter wins; otherwise the built-in metadata is made.
    /// </summary>
    private JsonTypeInfo<bool> Create_Boolean(JsonSerializerOptions options)
    {
        // The built-in path runs only when the TryGet call returns false.
        if (!TryGetTypeInfoForRuntimeCustomConverter<bool>(options, out JsonTypeInfo<bool> jsonTypeInfo))
        {
            jsonTypeInfo = JsonMetadataServices.CreateValueInfo<bool>(options, JsonMetadataServices.BooleanConverter);
        }
        // Both paths stamp this context as the originating resolver, so the metadata is tied back
        // to the context that produced it.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    private JsonTypeInfo<byte[]> Create_ByteArray(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<byte[]>(options, out JsonTypeInfo<byte[]> jsonTypeInfo))
        {
            // The built-in byte array converter writes the array as a single Base64 JSON string,
            // not as an array of numbers.
            jsonTypeInfo = JsonMetadataServices.CreateValueInfo<byte[]>(options, JsonMetadataServices.ByteArrayConverter);
        }
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    private JsonTypeInfo<double> Create_Double(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<double>(options, out JsonTypeInfo<double> jsonTypeInfo))
        {
            // With number handling left at the options' setting, NaN and infinities are rejected
            // unless the options allow named floating-point literals.
            jsonTypeInfo = JsonMetadataServices.CreateValueInfo<double>(options, JsonMetadataServices.DoubleConverter);
        }
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    private JsonTypeInfo<double?> Create_NullableDouble(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<double?>(options, out JsonTypeInfo<double?> jsonTypeInfo))
        {
            // The nullable converter wraps the double converter: a JSON null maps to a null
            // double?, and any number is read by the inner converter.
            JsonConverter converter = JsonMetadataServices.GetNullableConverter<double>(options);
            jsonTypeInfo = JsonMetadataServices.CreateValueInfo<double?>(options, converter);
        }
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Builds object metadata for MobileColumnProjection. Deserialization always goes through its
    /// four-argument constructor, because ObjectCreator is null and every property setter throws.
    /// </summary>
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileColumnProjection> Create_MobileColumnProjection(JsonSerializerOptions options)
    {
        // As with the value types, a custom converter takes precedence, and none of the object
        // metadata below is built then.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Telsaren.Mobile.Layout.MobileColumnProjection>(options, out JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileColumnProjection> jsonTypeInfo))
        {
            // The constructor delegate reads args by position: 0 Id, 1 ChildIds, 2 Sizing, 3
            // Section. These positions must stay in step with MobileColumnProjectionCtorParamInit,
            // or the casts in the delegate will throw.
            JsonObjectInfoValues<global::Telsaren.Mobile.Layout.MobileColumnProjection> objectInfo = new()
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static (args) => new global::Telsaren.Mobile.Layout.MobileColumnProjection((global::System.Guid)args[0], (global::System.Collections.Generic.IReadOnlyList<global::System.Guid>)args[1], (global::Telsaren.Mobile.Layout.MobileColumnSizing)args[2], (global::Telsaren.Mobile.Layout.MobileSectionText)args[3]),
                PropertyMetadataInitializer = _ => MobileColumnProjectionPropInit(options),
                ConstructorParameterMetadataInitializer = MobileColumnProjectionCtorParamInit,
                ConstructorAttributeProviderFactory = () => typeof(global::Telsaren.Mobile.Layout.MobileColumnProjection).GetConstructor(InstanceMemberBindingFlags, binder: null, new global::System.Type[]{typeof(global::System.Guid), typeof(global::System.Collections.Generic.IReadOnlyList<global::System.Guid>), typeof(global::Telsaren.Mobile.Layout.MobileColumnSizing), typeof(global::Telsaren.Mobile.Layout.MobileSectionText)}, modifiers: null),
                SerializeHandler = MobileColumnProjectionSerializeHandler
            };
            // Property and constructor metadata are produced later through the initializer
            // delegates, not here.
            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Telsaren.Mobile.Layout.MobileColumnProjection>(options, objectInfo);
            // A null NumberHandling means the type adds no rule of its own and defers to the
            // options.
            jsonTypeInfo.NumberHandling = null;
        }
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Returns the four property descriptors in the order Id, ChildIds, Sizing, Section. The
    /// serializer uses this order when it serializes from metadata instead of through the handler.
    /// </summary>
    private static JsonPropertyInfo[] MobileColumnProjectionPropInit(JsonSerializerOptions options)
    {
        JsonPropertyInfo[] properties = new JsonPropertyInfo[4];
        var info0 = new JsonPropertyInfoValues<global::System.Guid>()
        {
            // The setter always throws. Deserialization therefore never assigns these init-only
            // properties after construction; their values reach the object only as constructor
            // arguments.
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileColumnProjection),
            Converter = null,
            Getter = static (obj) => ((global::Telsaren.Mobile.Layout.MobileColumnProjection)obj).Id,
            Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Id",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileColumnProjection).GetProperty("Id", InstanceMemberBindingFlags, binder: null, typeof(global::System.Guid), global::System.Array.Empty<global::System.Type>(), modifiers: null)
        };
        // Id is a Guid value type, so it needs no nullability flags.
        properties[0] = JsonMetadataServices.CreatePropertyInfo<global::System.Guid>(options, info0);

        var info1 = new JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyList<global::System.Guid>>()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileColumnProjection),
            Converter = null,
            Getter = static (obj) => ((global::Telsaren.Mobile.Layout.MobileColumnProjection)obj).ChildIds,
            Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "ChildIds",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileColumnProjection).GetProperty("ChildIds", InstanceMemberBindingFlags, binder: null, typeof(global::System.Collections.Generic.IReadOnlyList<global::System.Guid>), global::System.Array.Empty<global::System.Type>(), modifiers: null)
        };
        properties[1] = JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.IReadOnlyList<global::System.Guid>>(options, info1);
        // These flags record that ChildIds is a non-nullable reference on both get and set. A null
        // list is rejected only when the options enforce nullable annotations.
        properties[1].IsGetNullable = false;
        properties[1].IsSetNullable = false;

        var info2 = new JsonPropertyInfoValues<global::Telsaren.Mobile.Layout.MobileColumnSizing>()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileColumnProjection),
            Converter = null,
            Getter = static (obj) => ((global::Telsaren.Mobile.Layout.MobileColumnProjection)obj).Sizing,
            Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Sizing",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileColumnProjection).GetProperty("Sizing", InstanceMemberBindingFlags, binder: null, typeof(global::Telsaren.Mobile.Layout.MobileColumnSizing), global::System.Array.Empty<global::System.Type>(), modifiers: null)
        };
        // Sizing gets the same non-nullable flags as ChildIds.
        properties[2] = JsonMetadataServices.CreatePropertyInfo<global::Telsaren.Mobile.Layout.MobileColumnSizing>(options, info2);
        properties[2].IsGetNullable = false;
        properties[2].IsSetNullable = false;

        // Section is left out of the output when it is null, instead of being written as a JSON
        // null.
        var info3 = new JsonPropertyInfoValues<global::Telsaren.Mobile.Layout.MobileSectionText>()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileColumnProjection),
            Converter = null,
            Getter = static (obj) => ((global::Telsaren.Mobile.Layout.MobileColumnProjection)obj).Section,
            Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Section",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileColumnProjection).GetProperty("Section", InstanceMemberBindingFlags, binder: null, typeof(global::Telsaren.Mobile.Layout.MobileSectionText), global::System.Array.Empty<global::System.Type>(), modifiers: null)
        };
        // Section has no nullability flags set, matching its nullable constructor parameter.
        properties[3] = JsonMetadataServices.CreatePropertyInfo<global::Telsaren.Mobile.Layout.MobileSectionText>(options, info3);
        return properties;
    }
    /// <summary>
    /// Writes a column directly, without using the property descriptors. It must emit the same
    /// names and the same omission rule as MobileColumnProjectionPropInit, so that both
    /// serialization paths produce identical JSON.
    /// </summary>
    private void MobileColumnProjectionSerializeHandler(Utf8JsonWriter writer, global::Telsaren.Mobile.Layout.MobileColumnProjection? value)
    {
        // A null projection is written as a bare JSON null, not as an empty object.
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        // Fields are written in descriptor order: Id, ChildIds, Sizing, then Section if present.
        writer.WriteStartObject();
        // Utf8JsonWriter writes a Guid as a string in the 36-character hyphenated form.
        writer.WriteString(PropName_Id, value.Id);
        writer.WritePropertyName(PropName_ChildIds);
        // The list is handed to the Guid list handler, which writes the JSON array value right
        // after the property name.
        IReadOnlyListGuidSerializeHandler(writer, value.ChildIds);
        writer.WritePropertyName(PropName_Sizing);
        // Sizing is written as a nested object through its own handler, with no null check here.
        MobileColumnSizingSerializeHandler(writer, value.Sizing);
        // Section is read into a local once, so the getter is called once for both the null test
        // and the write.
        global::Telsaren.Mobile.Layout.MobileSectionText? valueSection = value.Section;
        // If Section is null, neither the name nor the value is written. Example: a column with
        // Section null serializes as {"Id":…,"ChildIds":[…],"Sizing":{…}}.
        if (valueSection != null)
        {
            writer.WritePropertyName(PropName_Section);
            MobileSectionTextSerializeHandler(writer, valueSection);
        }
        writer.WriteEndObject();
    }

    /// <summary>
    /// Describes the four constructor parameters. Only Section has a default: when the JSON omits
    /// "Section", slot 3 receives null, so a column written without Section reads back with Section
    /// null.
    /// </summary>
    private static JsonParameterInfoValues[] MobileColumnProjectionCtorParamInit() => new JsonParameterInfoValues[]
    {
        new JsonParameterInfoValues
        {
            // Each Name matches a PropertyName from MobileColumnProjectionPropInit, which is how
            // an incoming JSON property finds its constructor slot. Position is the index into
            // args in the constructor delegate.
            Name = "Id",
            ParameterType = typeof(global::System.Guid),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new JsonParameterInfoValues
        {
            Name = "ChildIds",
            ParameterType = typeof(global::System.Collections.Generic.IReadOnlyList<global::System.Guid>),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new JsonParameterInfoValues
        {
            Name = "Sizing",
            ParameterType = typeof(global::Telsaren.Mobile.Layout.MobileColumnSizing),
            Position = 2,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new JsonParameterInfoValues
        {
            Name = "Section",
            ParameterType = typeof(global::Telsaren.Mobile.Layout.MobileSectionText),
            Position = 3,
            HasDefaultValue = true,
            DefaultValue = null,
            IsNullable = true
        }
    };
    /// <summary>
    /// Builds metadata for MobileColumnSizing, whose two init-only values are bound as if they were
    /// constructor arguments.
    /// </summary>
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileColumnSizing> Create_MobileColumnSizing(JsonSerializerOptions options)
    {
        // A custom converter, if found, replaces all of the object metadata below.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Telsaren.Mobile.Layout.MobileColumnSizing>(options, out JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileColumnSizing> jsonTypeInfo))
        {
            // The creator calls the parameterless constructor and then assigns args[0] to Spacing
            // and args[1] to FillHeight through an object initializer. That is the only way these
            // properties get set, since their Setter delegates throw. Example:
            // {"Spacing":8,"FillHeight":true} gives args [8.0, true].
            JsonObjectInfoValues<global::Telsaren.Mobile.Layout.MobileColumnSizing> objectInfo = new()
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static (args) => new global::Telsaren.Mobile.Layout.MobileColumnSizing() { Spacing = (double)args[0], FillHeight = (bool)args[1] },
                PropertyMetadataInitializer = _ => MobileColumnSizingPropInit(options),
                ConstructorParameterMetadataInitializer = MobileColumnSizingCtorParamInit,
                ConstructorAttributeProviderFactory = () => typeof(global::Telsaren.Mobile.Layout.MobileColumnSizing).GetConstructor(InstanceMemberBindingFlags, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                SerializeHandler = MobileColumnSizingSerializeHandler
            };
            // The object info keeps the initializers as delegates, so descriptors are built only
            // when the serializer needs them.
            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Telsaren.Mobile.Layout.MobileColumnSizing>(options, objectInfo);
            // As for columns, number handling is left to the options.
            jsonTypeInfo.NumberHandling = null;
        }
        // The context is stamped as originating resolver on both the built and the
        // custom-converter paths.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Returns three descriptors: Spacing and FillHeight, which are settable through the creator,
    /// and IsDefault, which is exposed only through its getter.
    /// </summary>
    private static JsonPropertyInfo[] MobileColumnSizingPropInit(JsonSerializerOptions options)
    {
        // The array length must equal the number of descriptors filled below; an unfilled slot
        // would stay null.
        JsonPropertyInfo[] properties = new JsonPropertyInfo[3];
        // Spacing is a double, so it uses the double metadata and follows the options' number
        // handling.
        var info0 = new JsonPropertyInfoValues<double>()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileColumnSizing),
            Converter = null,
            Getter = static (obj) => ((global::Telsaren.Mobile.Layout.MobileColumnSizing)obj).Spacing,
            Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Spacing",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileColumnSizing).GetProperty("Spacing", InstanceMemberBindingFlags, binder: null, typeof(double), global::System.Array.Empty<global::System.Type>(), modifiers: null)
        };
        // Spacing takes index 0, the same position as the args slot the creator reads it from.
        properties[0] = JsonMetadataServices.CreatePropertyInfo<double>(options, info0);

        var info1 = new JsonPropertyInfoValues<bool>()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileColumnSizing),
            Converter = null,
            Getter = static (obj) => ((global::Telsaren.Mobile.Layout.MobileColumnSizing)obj).FillHeight,
            Setter = static (obj, value) => throw new System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "FillHeight",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileColumnSizing).GetProperty("FillHeight", InstanceMemberBindingFlags, binder: null, typeof(bool), global::System.Array.Empty<global::System.Type>(), modifiers: null)
        };
        // FillHeight takes index 1, matching args[1] in the creator.
        properties[1] = JsonMetadataServices.CreatePropertyInfo<bool>(options, info1);

        // IsDefault has a getter but a null Setter. It is a read-only property: its value can be
        // written out, but the creator never receives it.
        var info2 = new JsonPropertyInfoValues<bool>()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileColumnSizing),
            Converter = null,
            Getter = static (obj) => ((global::Telsaren.Mobile.Layout.MobileColumnSizing)obj).IsDefault,
            Setter = null,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "IsDefault",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileColumnSizing).GetProperty("IsDefault", InstanceMemberBindingFlags, binder: null, typeof(bool), global::System.Array.Empty<global::System.Type>(), modifiers: null)
        };
        // IsDefault is last, after the two values the creator can set.
        properties[2] = JsonMetadataServices.CreatePropertyInfo<bool>(options, info2);
        return properties;
    }
}
