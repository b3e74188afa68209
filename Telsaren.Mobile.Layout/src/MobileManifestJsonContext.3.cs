/*
 * Describes how the serializer reads and writes MobileControlSizing, MobileExpanderProjection,
 * MobileExpanderSizing and MobileHorizontalAlignment as part of the partial
 * MobileManifestJsonContext. Each type has a lazily cached public JsonTypeInfo accessor that
 * resolves through Options. Options then calls the matching Create_ method, and a converter
 * registered at runtime in the options takes priority over the metadata built here. Object types
 * pair a PropInit array with a CtorParamInit array: properties are read back only through
 * constructor or initializer arguments, never through setters. Serialize handlers write JSON
 * directly and call each other for nested objects, for example projection to sizing.
 */
#nullable enable

namespace Telsaren.Mobile.Layout;

using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

partial class MobileManifestJsonContext : JsonSerializerContext
{
    /// <summary>
    /// Builds the six property descriptors for MobileControlSizing, each with the type's getter.
    /// The array order must match the positions in MobileControlSizingCtorParamInit, so adding a
    /// property means updating both places and the serialize handler.
    /// </summary>
    private static JsonPropertyInfo[] MobileControlSizingPropInit(JsonSerializerOptions options)
    {
        // The fixed size 6 must equal the number of properties filled in below. Otherwise an index
        // throws or a slot stays null.
        JsonPropertyInfo[] properties = new JsonPropertyInfo[6];

        // The setter throws on purpose because WidthMode is init-only. On deserialization the
        // value is passed as constructor parameter 0 (IsMemberInitializer) instead of being
        // assigned afterwards.
        var info0 = new JsonPropertyInfoValues<MobileWidthMode>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileControlSizing),
            Converter = null,
            Getter = static obj => ((MobileControlSizing)obj).WidthMode,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "WidthMode",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(MobileControlSizing).GetProperty("WidthMode", System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.NonPublic, null,
                typeof(global::Telsaren.Mobile.Layout.MobileWidthMode), Array.Empty<Type>(), null)
        };
        // Converter and NumberHandling are null, so this property uses the enum handling that the
        // options resolve for MobileWidthMode.
        properties[0] = JsonMetadataServices.CreatePropertyInfo<MobileWidthMode>(options, info0);

        // HorizontalAlignment follows the same init-only pattern and maps to constructor parameter
        // position 1.
        var info1 = new JsonPropertyInfoValues<MobileHorizontalAlignment>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileControlSizing),
            Converter = null,
            Getter = static obj => ((MobileControlSizing)obj).HorizontalAlignment,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "HorizontalAlignment",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(MobileControlSizing).GetProperty("HorizontalAlignment", System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.NonPublic, null,
                typeof(global::Telsaren.Mobile.Layout.MobileHorizontalAlignment), Array.Empty<Type>(), null)
        };
        properties[1] = JsonMetadataServices.CreatePropertyInfo<MobileHorizontalAlignment>(options, info1);

        // MinimumWidth and MaximumWidth are non-nullable doubles, matching parameter positions 2
        // and 3. A JSON null for either cannot be stored.
        var info2 = new JsonPropertyInfoValues<double>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileControlSizing),
            Converter = null,
            Getter = static obj => ((MobileControlSizing)obj).MinimumWidth,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "MinimumWidth",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(MobileControlSizing).GetProperty("MinimumWidth", System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.NonPublic, null,
                typeof(double), Array.Empty<Type>(), null)
        };
        properties[2] = JsonMetadataServices.CreatePropertyInfo<double>(options, info2);

        var info3 = new JsonPropertyInfoValues<double>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileControlSizing),
            Converter = null,
            Getter = static obj => ((MobileControlSizing)obj).MaximumWidth,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "MaximumWidth",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(MobileControlSizing).GetProperty("MaximumWidth", System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.NonPublic, null,
                typeof(double), Array.Empty<Type>(), null)
        };
        properties[3] = JsonMetadataServices.CreatePropertyInfo<double>(options, info3);

        // PreferredWidth and ImageMaximumHeight are double?, so a JSON null is accepted and
        // round-trips as null. This matches IsNullable = true for positions 4 and 5.
        var info4 = new JsonPropertyInfoValues<double?>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileControlSizing),
            Converter = null,
            Getter = static obj => ((MobileControlSizing)obj).PreferredWidth,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "PreferredWidth",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(MobileControlSizing).GetProperty("PreferredWidth", System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.NonPublic, null,
                typeof(double?), Array.Empty<Type>(), null)
        };
        properties[4] = JsonMetadataServices.CreatePropertyInfo<double?>(options, info4);

        var info5 = new JsonPropertyInfoValues<double?>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileControlSizing),
            Converter = null,
            Getter = static obj => ((MobileControlSizing)obj).ImageMaximumHeight,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "ImageMaximumHeight",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(MobileControlSizing).GetProperty("ImageMaximumHeight", System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.NonPublic, null,
                typeof(double?), Array.Empty<Type>(), null)
        };
        properties[5] = JsonMetadataServices.CreatePropertyInfo<double?>(options, info5);

        return properties;
    }

    /// <summary>
    /// Writes one MobileControlSizing as a JSON object, with properties in the same order as the
    /// metadata. It produces a JSON null for a null instance, so callers need no null check of
    /// their own.
    /// </summary>
    private void MobileControlSizingSerializeHandler(Utf8JsonWriter writer, global::Telsaren.Mobile.Layout.MobileControlSizing? value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
        }
        else
        {
            writer.WriteStartObject();

            // Both enums are written through their context JsonTypeInfo accessors, so any runtime
            // converter in the options (for example string enums) is honoured. Otherwise the value
            // is written as its number.
            writer.WritePropertyName(PropName_WidthMode);
            JsonSerializer.Serialize(writer, ((global::Telsaren.Mobile.Layout.MobileControlSizing)value).WidthMode, MobileWidthMode);

            writer.WritePropertyName(PropName_HorizontalAlignment);
            JsonSerializer.Serialize(writer, ((global::Telsaren.Mobile.Layout.MobileControlSizing)value).HorizontalAlignment, MobileHorizontalAlignment);

            // Plain doubles go straight to the writer as numbers, without a converter lookup.
            writer.WriteNumber(PropName_MinimumWidth, ((global::Telsaren.Mobile.Layout.MobileControlSizing)value).MinimumWidth);

            writer.WriteNumber(PropName_MaximumWidth, ((global::Telsaren.Mobile.Layout.MobileControlSizing)value).MaximumWidth);

            // The nullable doubles go through the NullableDouble type info. A missing value is
            // written as "PreferredWidth": null rather than the property being left out.
            writer.WritePropertyName(PropName_PreferredWidth);
            JsonSerializer.Serialize(writer, ((global::Telsaren.Mobile.Layout.MobileControlSizing)value).PreferredWidth, NullableDouble);

            writer.WritePropertyName(PropName_ImageMaximumHeight);
            JsonSerializer.Serialize(writer, ((global::Telsaren.Mobile.Layout.MobileControlSizing)value).ImageMaximumHeight, NullableDouble);

            writer.WriteEndObject();
        }
    }

    /// <summary>
    /// Describes how deserialized values are turned back into a MobileControlSizing.
    /// IsMemberInitializer means each value is assigned in an object initializer, not passed to a
    /// constructor argument. Position indexes the argument array, so position 4 is args[4],
    /// PreferredWidth.
    /// </summary>
    private static JsonParameterInfoValues[] MobileControlSizingCtorParamInit() => new JsonParameterInfoValues[]
    {
        new() { Name = "WidthMode", ParameterType = typeof(global::Telsaren.Mobile.Layout.MobileWidthMode), Position = 0, IsNullable = false, IsMemberInitializer = true },
        new() { Name = "HorizontalAlignment", ParameterType = typeof(global::Telsaren.Mobile.Layout.MobileHorizontalAlignment), Position = 1, IsNullable = false, IsMemberInitializer = true },
        new() { Name = "MinimumWidth", ParameterType = typeof(double), Position = 2, IsNullable = false, IsMemberInitializer = true },
        new() { Name = "MaximumWidth", ParameterType = typeof(double), Position = 3, IsNullable = false, IsMemberInitializer = true },
        new() { Name = "PreferredWidth", ParameterType = typeof(global::System.Nullable<double>), Position = 4, IsNullable = true, IsMemberInitializer = true },
        new() { Name = "ImageMaximumHeight", ParameterType = typeof(global::System.Nullable<double>), Position = 5, IsNullable = true, IsMemberInitializer = true }
    };

    /// <summary>
    /// The first read asks Options for the type info (which calls Create_MobileExpanderProjection)
    /// and stores it in _MobileExpanderProjection; later reads return the stored instance. The cast
    /// assumes Options returns the generic JsonTypeInfo for this type.
    /// </summary>
    public JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileExpanderProjection> MobileExpanderProjection
        => _MobileExpanderProjection ?? (_MobileExpanderProjection = (JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileExpanderProjection>)Options.GetTypeInfo(typeof(global::Telsaren.Mobile.Layout.MobileExpanderProjection)));

    /// <summary>
    /// Returns the type info for MobileExpanderProjection. It uses a runtime custom converter when
    /// the options supply one, and otherwise builds object metadata around the three-argument
    /// constructor.
    /// </summary>
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileExpanderProjection> Create_MobileExpanderProjection(JsonSerializerOptions options)
    {
        // If the options hold a converter for this type, the metadata below is skipped entirely
        // and that converter's type info is returned.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Telsaren.Mobile.Layout.MobileExpanderProjection>(options, out JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileExpanderProjection> jsonTypeInfo))
        {
            // ObjectCreator is null, so there is no parameterless path. Every read collects Id,
            // ChildIds and Sizing first and then calls the constructor with args[0..2] in
            // CtorParamInit order.
            JsonObjectInfoValues<global::Telsaren.Mobile.Layout.MobileExpanderProjection> objectInfo = new()
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator =
                static args => new global::Telsaren.Mobile.Layout.MobileExpanderProjection((global::System.Guid)args[0], (global::System.Collections.Generic.IReadOnlyList<global::System.Guid>)args[1], (global::Telsaren.Mobile.Layout.MobileExpanderSizing)args[2]),
                PropertyMetadataInitializer = _ => MobileExpanderProjectionPropInit(options),
                ConstructorParameterMetadataInitializer = MobileExpanderProjectionCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileExpanderProjection).GetConstructor(System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.NonPublic, null,
                    new global::System.Type[]{typeof(global::System.Guid), typeof(global::System.Collections.Generic.IReadOnlyList<global::System.Guid>), typeof(global::Telsaren.Mobile.Layout.MobileExpanderSizing)}, null),
                SerializeHandler = MobileExpanderProjectionSerializeHandler
            };

            // Combines the creator, the lazy property and parameter initializers and the serialize
            // handler into the final object type info.
            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Telsaren.Mobile.Layout.MobileExpanderProjection>(options, objectInfo);
            // A null NumberHandling here means the type takes its number handling from the
            // options.
            jsonTypeInfo.NumberHandling = null;
        }

        // Set on both paths, the custom-converter one and the built one, so the type info records
        // this context as the resolver that produced it.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Builds the three property descriptors for MobileExpanderProjection, in the same order as the
    /// constructor parameters: Id, ChildIds, Sizing. None of them can be set after construction.
    /// </summary>
    private static JsonPropertyInfo[] MobileExpanderProjectionPropInit(JsonSerializerOptions options)
    {
        JsonPropertyInfo[] properties = new JsonPropertyInfo[3];

        // Id is a Guid value type and needs no nullability flags. Its setter throws because the
        // value arrives only through constructor position 0.
        var info0 = new JsonPropertyInfoValues<global::System.Guid>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileExpanderProjection),
            Converter = null,
            Getter = static obj => ((global::Telsaren.Mobile.Layout.MobileExpanderProjection)obj).Id,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Id",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileExpanderProjection).GetProperty("Id", System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.NonPublic, null,
                typeof(global::System.Guid), Array.Empty<Type>(), null)
        };
        properties[0] = JsonMetadataServices.CreatePropertyInfo<global::System.Guid>(options, info0);

        // ChildIds is read and written as a list of Guids through IReadOnlyList, and is rebuilt
        // only through constructor position 1.
        var info1 = new JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyList<global::System.Guid>>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileExpanderProjection),
            Converter = null,
            Getter = static obj => ((global::Telsaren.Mobile.Layout.MobileExpanderProjection)obj).ChildIds,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "ChildIds",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileExpanderProjection).GetProperty("ChildIds", System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.NonPublic, null,
                typeof(global::System.Collections.Generic.IReadOnlyList<global::System.Guid>), Array.Empty<Type>(), null)
        };
        properties[1] = JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.IReadOnlyList<global::System.Guid>>(options, info1);
        // These flags mark ChildIds as non-nullable in both directions. When the options respect
        // nullable annotations, a null list is rejected on write and a JSON null is rejected on
        // read.
        properties[1].IsGetNullable = false;
        properties[1].IsSetNullable = false;

        // Sizing is the nested MobileExpanderSizing object, passed to the constructor at position
        // 2.
        var info2 = new JsonPropertyInfoValues<global::Telsaren.Mobile.Layout.MobileExpanderSizing>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileExpanderProjection),
            Converter = null,
            Getter = static obj => ((global::Telsaren.Mobile.Layout.MobileExpanderProjection)obj).Sizing,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Sizing",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileExpanderProjection).GetProperty("Sizing", System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.NonPublic, null,
                typeof(global::Telsaren.Mobile.Layout.MobileExpanderSizing), Array.Empty<Type>(), null)
        };
        properties[2] = JsonMetadataServices.CreatePropertyInfo<global::Telsaren.Mobile.Layout.MobileExpanderSizing>(options, info2);
        // Sizing gets the same non-nullable marking as ChildIds, so null checks apply to it under
        // the same option.
        properties[2].IsGetNullable = false;
        properties[2].IsSetNullable = false;

        return properties;
    }

    /// <summary>
    /// Writes a MobileExpanderProjection as {Id, ChildIds, Sizing}. It calls the sibling handlers
    /// directly instead of going through JsonSerializer, which avoids a type-info lookup for the
    /// nested values.
    /// </summary>
    private void MobileExpanderProjectionSerializeHandler(Utf8JsonWriter writer, global::Telsaren.Mobile.Layout.MobileExpanderProjection? value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
        }
        else
        {
            writer.WriteStartObject();

            // WriteString on a Guid writes it as a JSON string in the writer's standard Guid text
            // form.
            writer.WriteString(PropName_Id, ((global::Telsaren.Mobile.Layout.MobileExpanderProjection)value).Id);

            writer.WritePropertyName(PropName_ChildIds);
            // The list handler receives the ChildIds value unchanged, so how a null list is
            // written depends on that handler.
            IReadOnlyListGuidSerializeHandler(writer, ((global::Telsaren.Mobile.Layout.MobileExpanderProjection)value).ChildIds);

            writer.WritePropertyName(PropName_Sizing);
            // A null Sizing reaches MobileExpanderSizingSerializeHandler, which writes a JSON null
            // for it.
            MobileExpanderSizingSerializeHandler(writer, ((global::Telsaren.Mobile.Layout.MobileExpanderProjection)value).Sizing);

            writer.WriteEndObject();
        }
    }

    /// <summary>
    /// All three parameters are required: none has a default value and none accepts null. Positions
    /// 0 to 2 index the args array that the constructor lambda above casts.
    /// </summary>
    private static JsonParameterInfoValues[] MobileExpanderProjectionCtorParamInit() => new JsonParameterInfoValues[]
    {
        new() { Name = "Id", ParameterType = typeof(global::System.Guid), Position = 0, HasDefaultValue = false, DefaultValue = null, IsNullable = false },
        new() { Name = "ChildIds", ParameterType = typeof(global::System.Collections.Generic.IReadOnlyList<global::System.Guid>), Position = 1, HasDefaultValue = false, DefaultValue = null, IsNullable = false },
        new() { Name = "Sizing", ParameterType = typeof(global::Telsaren.Mobile.Layout.MobileExpanderSizing), Position = 2, HasDefaultValue = false, DefaultValue = null, IsNullable = false }
    };

    /// <summary>
    /// Lazily caches the MobileExpanderSizing type info in the same way as the projection accessor,
    /// resolving through Options on first use.
    /// </summary>
    public JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileExpanderSizing> MobileExpanderSizing
        => _MobileExpanderSizing ?? (_MobileExpanderSizing = (JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileExpanderSizing>)Options.GetTypeInfo(typeof(global::Telsaren.Mobile.Layout.MobileExpanderSizing)));

    /// <summary>
    /// Builds object metadata for MobileExpanderSizing unless a runtime converter in the options
    /// takes precedence.
    /// </summary>
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileExpanderSizing> Create_MobileExpanderSizing(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Telsaren.Mobile.Layout.MobileExpanderSizing>(options, out JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileExpanderSizing> jsonTypeInfo))
        {
            // The type is created with its parameterless constructor plus an object initializer.
            // Only ChildSpacing (args[0]) is restored on read, as parameter info position 0
            // describes.
            JsonObjectInfoValues<global::Telsaren.Mobile.Layout.MobileExpanderSizing> objectInfo = new()
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator =
                static args => new global::Telsaren.Mobile.Layout.MobileExpanderSizing { ChildSpacing = (double)args[0] },
                PropertyMetadataInitializer = _ => MobileExpanderSizingPropInit(options),
                ConstructorParameterMetadataInitializer = MobileExpanderSizingCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileExpanderSizing).GetConstructor(System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.NonPublic, null,
                    Array.Empty<global::System.Type>(), null),
                SerializeHandler = MobileExpanderSizingSerializeHandler
            };

            // The attribute provider looks up the parameterless constructor, which matches the
            // initializer-based creation above.
            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<global::Telsaren.Mobile.Layout.MobileExpanderSizing>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Describes ChildSpacing, which is writable only at creation, and IsDefault, which is
    /// read-only.
    /// </summary>
    private static JsonPropertyInfo[] MobileExpanderSizingPropInit(JsonSerializerOptions options)
    {
        JsonPropertyInfo[] properties = new JsonPropertyInfo[2];

        var info0 = new JsonPropertyInfoValues<double>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileExpanderSizing),
            Converter = null,
            Getter = static obj => ((global::Telsaren.Mobile.Layout.MobileExpanderSizing)obj).ChildSpacing,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "ChildSpacing",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileExpanderSizing).GetProperty("ChildSpacing", System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.NonPublic, null,
                typeof(double), Array.Empty<Type>(), null)
        };
        // ChildSpacing is a non-nullable double, so a JSON null cannot fill it.
        properties[0] = JsonMetadataServices.CreatePropertyInfo<double>(options, info0);

        // IsDefault has no setter and no constructor parameter. It appears in the output, but a
        // value read from JSON is never applied; the property keeps whatever the type computes.
        var info1 = new JsonPropertyInfoValues<bool>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileExpanderSizing),
            Converter = null,
            Getter = static obj => ((global::Telsaren.Mobile.Layout.MobileExpanderSizing)obj).IsDefault,
            Setter = null,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "IsDefault",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileExpanderSizing).GetProperty("IsDefault", System.Reflection.BindingFlags.Instance|System.Reflection.BindingFlags.Public|System.Reflection.BindingFlags.NonPublic, null,
                typeof(bool), Array.Empty<Type>(), null)
        };
        properties[1] = JsonMetadataServices.CreatePropertyInfo<bool>(options, info1);

        return properties;
    }

    /// <summary>
    /// Writes MobileExpanderSizing as {ChildSpacing, IsDefault}, or a JSON null for a null
    /// instance. Both members go straight to the writer with no converter lookup.
    /// </summary>
    private void MobileExpanderSizingSerializeHandler(Utf8JsonWriter writer, global::Telsaren.Mobile.Layout.MobileExpanderSizing? value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
        }
        else
        {
            writer.WriteStartObject();

            writer.WriteNumber(PropName_ChildSpacing, ((global::Telsaren.Mobile.Layout.MobileExpanderSizing)value).ChildSpacing);

            // IsDefault is written on every call even though it is never read back. Consumers see
            // it, but changing it in JSON has no effect.
            writer.WriteBoolean(PropName_IsDefault, ((global::Telsaren.Mobile.Layout.MobileExpanderSizing)value).IsDefault);

            writer.WriteEndObject();
        }
    }

    /// <summary>
    /// Only ChildSpacing is listed, so the args array for MobileExpanderSizing always has length 1.
    /// </summary>
    private static JsonParameterInfoValues[] MobileExpanderSizingCtorParamInit() => new JsonParameterInfoValues[]
    {
        new() { Name = "ChildSpacing", ParameterType = typeof(double), Position = 0, IsNullable = false, IsMemberInitializer = true }
    };

    /// <summary>
    /// Cached accessor for the enum type info, which MobileControlSizingSerializeHandler also uses
    /// to write HorizontalAlignment.
    /// </summary>
    public JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileHorizontalAlignment> MobileHorizontalAlignment
        => _MobileHorizontalAlignment ?? (_MobileHorizontalAlignment = (JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileHorizontalAlignment>)Options.GetTypeInfo(typeof(global::Telsaren.Mobile.Layout.MobileHorizontalAlignment)));

    /// <summary>
    /// Enums are values, not objects, so no property or constructor metadata is needed, only a
    /// converter.
    /// </summary>
    private JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileHorizontalAlignment> Create_MobileHorizontalAlignment(JsonSerializerOptions options)
    {
        // A converter in the options, such as a string enum converter, wins here and changes how
        // every HorizontalAlignment is written and read.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Telsaren.Mobile.Layout.MobileHorizontalAlignment>(options, out JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileHorizontalAlignment> jsonTypeInfo))
        {
            // Without an options converter, the built-in enum converter is used, which writes the
            // underlying number.
            jsonTypeInfo = JsonMetadataServices.CreateValueInfo<global::Telsaren.Mobile.Layout.MobileHorizontalAlignment>(options, JsonMetadataServices.GetEnumConverter<global::Telsaren.Mobile.Layout.MobileHorizontalAlignment>(options));
        }

        // Marks this context as the origin of the enum type info on both paths.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Lazily caches the MobileImageReference type info through Options in the same way as the
    /// other accessors.
    /// </summary>
    public JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileImageReference> MobileImageReference
        => _MobileImageReference ?? (_MobileImageReference = (JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileImageReference>)Options.GetTypeInfo(typeof(global::Telsaren.Mobile.Layout.MobileImageReference)));
}
