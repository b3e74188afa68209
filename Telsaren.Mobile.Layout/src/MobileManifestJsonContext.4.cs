/*
 * Builds System.Text.Json metadata for four manifest types: an image reference, its scaled
 * variants, a group size, and the runtime layout projection. Each Create_ method first lets a
 * converter registered on the options take over the type. Otherwise it builds object metadata from
 * four parts: a constructor delegate, a property initializer, a constructor-parameter list and a
 * fast-path serialize handler. Reading goes only through constructors or object initializers,
 * because every settable property's setter throws. Writing emits properties in a fixed order using
 * the shared PropName_ encoded names. The public properties cache each type's metadata in a
 * backing field on first access.
 */
namespace Telsaren.Mobile.Layout;

using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

internal partial class MobileManifestJsonContext : JsonSerializerContext
{
    /// <summary>
    /// Returns either the converter-backed metadata or a freshly built object description for
    /// MobileImageReference, stamped with this context as its origin either way.
    /// </summary>
    private JsonTypeInfo<MobileImageReference> Create_MobileImageReference(global::System.Text.Json.JsonSerializerOptions options)
    {
        // When the options carry a custom converter for MobileImageReference, that converter's
        // metadata is used as is, and none of the delegates below are wired up.
        if (!TryGetTypeInfoForRuntimeCustomConverter<MobileImageReference>(options, out JsonTypeInfo<MobileImageReference> jsonTypeInfo))
        {
            // ObjectCreator is null, so there is no parameterless path. The reader buffers the
            // JSON values into args and then calls the two-argument constructor. args[0] is
            // LogicalPath and args[1] is Variants, matching positions 0 and 1 in
            // MobileImageReferenceCtorParamInit; a mismatch would make these casts throw.
            var objectInfo = new JsonObjectInfoValues<MobileImageReference>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new MobileImageReference((string)args[0], (global::System.Collections.Generic.IReadOnlyList<MobileImageVariantReference>)args[1]),
                PropertyMetadataInitializer = _ => MobileImageReferencePropInit(options),
                ConstructorParameterMetadataInitializer = MobileImageReferenceCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(MobileImageReference).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, [typeof(string), typeof(global::System.Collections.Generic.IReadOnlyList<MobileImageVariantReference>)], modifiers: null),
                SerializeHandler = MobileImageReferenceSerializeHandler
            };
            // Property metadata is supplied lazily through PropertyMetadataInitializer, so
            // MobileImageReferencePropInit runs only when the serializer first needs the member
            // list.
            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<MobileImageReference>(options, objectInfo);
            // A null NumberHandling means the type adds no override and the options' own number
            // handling applies.
            jsonTypeInfo.NumberHandling = default(JsonNumberHandling?);
        }
        // Set after the if block so that both the converter-backed result and the built result
        // record this context as the resolver that produced them.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Describes LogicalPath and Variants in the same order the serialize handler writes them; the
    /// array length of 2 must match the number of entries filled.
    /// </summary>
    private static JsonPropertyInfo[] MobileImageReferencePropInit(global::System.Text.Json.JsonSerializerOptions options)
    {
        var properties = new JsonPropertyInfo[2];
        // LogicalPath is read through the getter but can't be assigned after construction: the
        // setter throws. On input, the value reaches the object only through the constructor
        // parameter of the same name.
        var info0Values = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileImageReference),
            Converter = null,
            Getter = static obj => ((MobileImageReference)obj).LogicalPath,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = default(JsonIgnoreCondition?),
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default(JsonNumberHandling?),
            PropertyName = "LogicalPath",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(MobileImageReference).GetProperty("LogicalPath", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null),
        };
        // CreatePropertyInfo binds the described getter, setter and type to these options; the
        // nullability flags are then set on the resulting object.
        properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0Values);
        // Both flags are false, marking LogicalPath as non-nullable for reading and writing; the
        // serializer's nullable-annotation checks use these flags when they are enabled on the
        // options.
        properties[0].IsGetNullable = false;
        properties[0].IsSetNullable = false;
        // Variants is described as an IReadOnlyList of variant references, so its element metadata
        // is resolved separately through the MobileImageVariantReference type info.
        var info1Values = new JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyList<MobileImageVariantReference>>
        {
            // As with LogicalPath, the setter throws. A Variants array in JSON is bound only
            // through constructor position 1.
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileImageReference),
            Converter = null,
            Getter = static obj => ((MobileImageReference)obj).Variants,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = default(JsonIgnoreCondition?),
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default(JsonNumberHandling?),
            PropertyName = "Variants",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(MobileImageReference).GetProperty("Variants", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(global::System.Collections.Generic.IReadOnlyList<MobileImageVariantReference>), global::System.Array.Empty<global::System.Type>(), modifiers: null),
        };
        // Index 1 matches the order in which the handler writes Variants after LogicalPath.
        properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1Values);
        // Variants is marked non-nullable like LogicalPath, so a null list is flagged only when
        // nullable-annotation checks are on.
        properties[1].IsGetNullable = false;
        properties[1].IsSetNullable = false;
        // The returned array's order is the member order the serializer uses for this type.
        return properties;
    }

    /// <summary>
    /// Writes a MobileImageReference straight to the writer without a property lookup, for example
    /// {"LogicalPath":"icons/a.png","Variants":[...]}.
    /// </summary>
    private void MobileImageReferenceSerializeHandler(Utf8JsonWriter writer, MobileImageReference? value)
    {
        // A null reference becomes a JSON null literal rather than an empty object.
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }
        writer.WriteStartObject();
        writer.WriteString(PropName_LogicalPath, value.LogicalPath);
        // Only the property name is written here; the list handler must then write exactly one
        // value, the array, to keep the writer's state valid.
        writer.WritePropertyName(PropName_Variants);
        // Delegates the array body to the list handler so that each variant is written with the
        // same layout MobileImageVariantReferenceSerializeHandler produces.
        IReadOnlyListMobileImageVariantReferenceSerializeHandler(writer, value.Variants);
        // Closes the object opened above; every non-null path writes exactly one start/end pair.
        writer.WriteEndObject();
    }

    /// <summary>
    /// Maps JSON property names to constructor positions. Neither parameter has a default or allows
    /// null, so the names must equal the property names for the reader to route values into args.
    /// </summary>
    private static JsonParameterInfoValues[] MobileImageReferenceCtorParamInit() => new JsonParameterInfoValues[]
    {
        new()
        {
            // Must equal PropertyName in MobileImageReferencePropInit; a renamed property without
            // a matching change here would leave position 0 unfilled.
            Name = "LogicalPath",
            ParameterType = typeof(string),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
        },
        new()
        {
            Name = "Variants",
            ParameterType = typeof(global::System.Collections.Generic.IReadOnlyList<MobileImageVariantReference>),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
        },
    };
    /// <summary>
    /// Typed access to MobileImageVariantReference metadata, fetched once from Options and then
    /// held in a backing field.
    /// </summary>
    public JsonTypeInfo<MobileImageVariantReference> MobileImageVariantReference
    {
        // The ??= assignment caches the first result, so later reads skip the Options lookup; the
        // cast holds because the lookup is made for exactly this type.
        get => _MobileImageVariantReference ??= (JsonTypeInfo<MobileImageVariantReference>)Options.GetTypeInfo(typeof(MobileImageVariantReference));
    }

    /// <summary>
    /// Same pattern as Create_MobileImageReference, for the two-value variant type made of a
    /// resource path and a scale.
    /// </summary>
    private JsonTypeInfo<MobileImageVariantReference> Create_MobileImageVariantReference(global::System.Text.Json.JsonSerializerOptions options)
    {
        // A custom converter on the options replaces everything below for this type.
        if (!TryGetTypeInfoForRuntimeCustomConverter<MobileImageVariantReference>(options, out JsonTypeInfo<MobileImageVariantReference> jsonTypeInfo))
        {
            // args[0] carries ResourcePath and args[1] carries Scale. The unboxing cast (double)
            // requires that the buffered value really is a boxed double, which the Scale
            // parameter's declared type guarantees.
            var objectInfo = new JsonObjectInfoValues<MobileImageVariantReference>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new MobileImageVariantReference((string)args[0], (double)args[1]),
                PropertyMetadataInitializer = _ => MobileImageVariantReferencePropInit(options),
                ConstructorParameterMetadataInitializer = MobileImageVariantReferenceCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(MobileImageVariantReference).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, [typeof(string), typeof(double)], modifiers: null),
                SerializeHandler = MobileImageVariantReferenceSerializeHandler
            };
            // As with image references, the member list is built on demand by
            // MobileImageVariantReferencePropInit.
            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<MobileImageVariantReference>(options, objectInfo);
            // No type-level number-handling override, so Scale follows whatever number handling
            // the options specify.
            jsonTypeInfo.NumberHandling = default(JsonNumberHandling?);
        }
        // Records this context as origin on both the converter and built paths.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Two members: ResourcePath, a non-nullable string, and Scale, a double value type.
    /// </summary>
    private static JsonPropertyInfo[] MobileImageVariantReferencePropInit(global::System.Text.Json.JsonSerializerOptions options)
    {
        var properties = new JsonPropertyInfo[2];
        // ResourcePath is readable but has a throwing setter; on input it is bound through
        // constructor position 0.
        var info0Values = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileImageVariantReference),
            Converter = null,
            Getter = static obj => ((MobileImageVariantReference)obj).ResourcePath,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = default(JsonIgnoreCondition?),
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default(JsonNumberHandling?),
            PropertyName = "ResourcePath",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(MobileImageVariantReference).GetProperty("ResourcePath", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(string), global::System.Array.Empty<global::System.Type>(), modifiers: null),
        };
        // The entry at index 0 is written first by the serialize handler.
        properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0Values);
        properties[0].IsGetNullable = false;
        // Only the reference-typed ResourcePath gets nullability flags; Scale is a double and
        // can't be null.
        properties[0].IsSetNullable = false;
        // Scale is described as a double; a JSON value that isn't a number fails to read under
        // default number handling.
        var info1Values = new JsonPropertyInfoValues<double>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileImageVariantReference),
            Converter = null,
            Getter = static obj => ((MobileImageVariantReference)obj).Scale,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = default(JsonIgnoreCondition?),
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default(JsonNumberHandling?),
            PropertyName = "Scale",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(MobileImageVariantReference).GetProperty("Scale", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(double), global::System.Array.Empty<global::System.Type>(), modifiers: null),
        };
        // No nullability flags follow because a double has no null state.
        properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1Values);
        return properties;
    }

    /// <summary>
    /// Writes {"ResourcePath":...,"Scale":...}, or a JSON null for a null reference.
    /// </summary>
    private void MobileImageVariantReferenceSerializeHandler(Utf8JsonWriter writer, MobileImageVariantReference? value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }
        writer.WriteStartObject();
        writer.WriteString(PropName_ResourcePath, value.ResourcePath);
        // The double is written as a JSON number, not a string, since no per-property number
        // handling is set.
        writer.WriteNumber(PropName_Scale, value.Scale);
        writer.WriteEndObject();
    }

    /// <summary>
    /// Positions 0 and 1 line up with args[0] and args[1] in the constructor delegate; neither
    /// parameter is optional or nullable.
    /// </summary>
    private static JsonParameterInfoValues[] MobileImageVariantReferenceCtorParamInit() => new JsonParameterInfoValues[]
    {
        new()
        {
            // Must match the ResourcePath property name for the reader to place the value at
            // position 0.
            Name = "ResourcePath",
            ParameterType = typeof(string),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
        },
        new()
        {
            Name = "Scale",
            ParameterType = typeof(double),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false,
        },
    };
    /// <summary>
    /// Typed access to MobileLayoutGroupSize metadata, cached after the first Options lookup.
    /// </summary>
    public JsonTypeInfo<MobileLayoutGroupSize> MobileLayoutGroupSize
    {
        // Later reads return the cached field; the first read resolves it from Options.
        get => _MobileLayoutGroupSize ??= (JsonTypeInfo<MobileLayoutGroupSize>)Options.GetTypeInfo(typeof(MobileLayoutGroupSize));
    }

    /// <summary>
    /// Unlike the two reference types, MobileLayoutGroupSize is built with its parameterless
    /// constructor plus an object initializer rather than constructor arguments.
    /// </summary>
    private JsonTypeInfo<MobileLayoutGroupSize> Create_MobileLayoutGroupSize(global::System.Text.Json.JsonSerializerOptions options)
    {
        // A custom converter on the options takes over and skips the initializer-based
        // construction below.
        if (!TryGetTypeInfoForRuntimeCustomConverter<MobileLayoutGroupSize>(options, out JsonTypeInfo<MobileLayoutGroupSize> jsonTypeInfo))
        {
            // args[0] and args[1] are applied as MinimumColumnWidth and PreferredMaximumWidth in
            // the object initializer, so init-only properties are set even though their metadata
            // setters throw. The attribute lookup targets the empty-parameter constructor.
            var objectInfo = new JsonObjectInfoValues<MobileLayoutGroupSize>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new MobileLayoutGroupSize() { MinimumColumnWidth = (double)args[0], PreferredMaximumWidth = (double)args[1] },
                PropertyMetadataInitializer = _ => MobileLayoutGroupSizePropInit(options),
                ConstructorParameterMetadataInitializer = MobileLayoutGroupSizeCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(MobileLayoutGroupSize).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, global::System.Array.Empty<global::System.Type>(), modifiers: null),
                SerializeHandler = MobileLayoutGroupSizeSerializeHandler
            };
            // Members come from MobileLayoutGroupSizePropInit when first needed.
            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<MobileLayoutGroupSize>(options, objectInfo);
            // No type-level number-handling override, so both width values follow the options'
            // number handling.
            jsonTypeInfo.NumberHandling = default(JsonNumberHandling?);
        }
        // Origin is recorded for both the converter path and the built path.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Three members: the two widths are bound on input through the initializer, and IsDefault is
    /// only read.
    /// </summary>
    private static JsonPropertyInfo[] MobileLayoutGroupSizePropInit(global::System.Text.Json.JsonSerializerOptions options)
    {
        var properties = new JsonPropertyInfo[3];
        // MinimumColumnWidth has a throwing setter; its JSON value reaches the object through
        // initializer position 0.
        var info0Values = new JsonPropertyInfoValues<double>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileLayoutGroupSize),
            Converter = null,
            Getter = static obj => ((MobileLayoutGroupSize)obj).MinimumColumnWidth,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = default(JsonIgnoreCondition?),
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default(JsonNumberHandling?),
            PropertyName = "MinimumColumnWidth",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(MobileLayoutGroupSize).GetProperty("MinimumColumnWidth", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(double), global::System.Array.Empty<global::System.Type>(), modifiers: null),
        };
        // No nullability flags are set, since all three members are value types.
        properties[0] = JsonMetadataServices.CreatePropertyInfo(options, info0Values);
        // PreferredMaximumWidth follows the same rule as MinimumColumnWidth, through initializer
        // position 1.
        var info1Values = new JsonPropertyInfoValues<double>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileLayoutGroupSize),
            Converter = null,
            Getter = static obj => ((MobileLayoutGroupSize)obj).PreferredMaximumWidth,
            Setter = static (obj, value) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = default(JsonIgnoreCondition?),
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default(JsonNumberHandling?),
            PropertyName = "PreferredMaximumWidth",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(MobileLayoutGroupSize).GetProperty("PreferredMaximumWidth", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(double), global::System.Array.Empty<global::System.Type>(), modifiers: null),
        };
        // The entry at index 1 is written second by the handler.
        properties[1] = JsonMetadataServices.CreatePropertyInfo(options, info1Values);
        // IsDefault has a null Setter, making it read-only metadata. It is written to JSON but has
        // no initializer parameter, so an IsDefault value in input never reaches the object.
        var info2Values = new JsonPropertyInfoValues<bool>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileLayoutGroupSize),
            Converter = null,
            Getter = static obj => ((MobileLayoutGroupSize)obj).IsDefault,
            Setter = null,
            IgnoreCondition = default(JsonIgnoreCondition?),
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default(JsonNumberHandling?),
            PropertyName = "IsDefault",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(MobileLayoutGroupSize).GetProperty("IsDefault", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, typeof(bool), global::System.Array.Empty<global::System.Type>(), modifiers: null),
        };
        // The array now holds all three slots; index 2 is written last.
        properties[2] = JsonMetadataServices.CreatePropertyInfo(options, info2Values);
        return properties;
    }

    /// <summary>
    /// Writes all three values in order. A default-sized group, for example, becomes
    /// {"MinimumColumnWidth":...,"PreferredMaximumWidth":...,"IsDefault":true}.
    /// </summary>
    private void MobileLayoutGroupSizeSerializeHandler(Utf8JsonWriter writer, MobileLayoutGroupSize? value)
    {
        // A null instance is written as a JSON null.
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }
        writer.WriteStartObject();
        writer.WriteNumber(PropName_MinimumColumnWidth, value.MinimumColumnWidth);
        writer.WriteNumber(PropName_PreferredMaximumWidth, value.PreferredMaximumWidth);
        // IsDefault is taken from the getter at write time, so the output reflects the instance's
        // current state.
        writer.WriteBoolean(PropName_IsDefault, value.IsDefault);
        writer.WriteEndObject();
    }

    /// <summary>
    /// IsMemberInitializer marks these entries as init-only properties set in the object
    /// initializer rather than real constructor parameters. Their positions index args for the
    /// creator delegate.
    /// </summary>
    private static JsonParameterInfoValues[] MobileLayoutGroupSizeCtorParamInit() => new JsonParameterInfoValues[]
    {
        new()
        {
            // Must match the MinimumColumnWidth property name so its JSON value lands in args[0].
            Name = "MinimumColumnWidth",
            ParameterType = typeof(double),
            Position = 0,
            IsNullable = false,
            IsMemberInitializer = true,
        },
        new()
        {
            Name = "PreferredMaximumWidth",
            ParameterType = typeof(double),
            Position = 1,
            IsNullable = false,
            IsMemberInitializer = true,
        },
    };
    /// <summary>
    /// Typed access to MobileLayoutRuntimeProjection metadata, resolved through Options on first
    /// use and then cached.
    /// </summary>
    public JsonTypeInfo<MobileLayoutRuntimeProjection> MobileLayoutRuntimeProjection
    {
        // The cast holds because the lookup is made for exactly MobileLayoutRuntimeProjection.
        get => _MobileLayoutRuntimeProjection ??= (JsonTypeInfo<MobileLayoutRuntimeProjection>)Options.GetTypeInfo(typeof(MobileLayoutRuntimeProjection));
    }

    /// <summary>
    /// Builds metadata for the twelve-value projection. Deserialization calls its constructor with
    /// args[0] through args[11] in the exact order listed, and the attribute lookup uses the same
    /// type list.
    /// </summary>
    private JsonTypeInfo<MobileLayoutRuntimeProjection> Create_MobileLayoutRuntimeProjection(global::System.Text.Json.JsonSerializerOptions options)
    {
        // A custom converter for the projection short-circuits the constructor-based description.
        if (!TryGetTypeInfoForRuntimeCustomConverter<MobileLayoutRuntimeProjection>(options, out JsonTypeInfo<MobileLayoutRuntimeProjection> jsonTypeInfo))
        {
            // args[8] and args[9] are both MobileLayoutGroupSize, so they are told apart only by
            // position. args[11] is a nullable Guid and may arrive as null, while args[1] is a
            // plain Guid.
            var objectInfo = new JsonObjectInfoValues<MobileLayoutRuntimeProjection>
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new MobileLayoutRuntimeProjection(
                    (int)args[0],
                    (global::System.Guid)args[1],
                    (global::System.Collections.Generic.IReadOnlyList<global::System.Guid>)args[2],
                    (global::System.Collections.Generic.IReadOnlyList<global::System.Guid>)args[3],
                    (global::System.Collections.Generic.IReadOnlyList<MobileRowProjection>)args[4],
                    (global::System.Collections.Generic.IReadOnlyList<MobileColumnProjection>)args[5],
                    (global::System.Collections.Generic.IReadOnlyList<MobileExpanderProjection>)args[6],
                    (MobileLayoutSpacing)args[7],
                    (MobileLayoutGroupSize)args[8],
                    (MobileLayoutGroupSize)args[9],
                    (global::System.Collections.Generic.IReadOnlyDictionary<global::System.Guid, MobileControlSizing>)args[10],
                    (global::System.Guid?)args[11]),
                PropertyMetadataInitializer = _ => MobileLayoutRuntimeProjectionPropInit(options),
                ConstructorParameterMetadataInitializer = MobileLayoutRuntimeProjectionCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(MobileLayoutRuntimeProjection).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null,
                    [
                        typeof(int),
                        typeof(global::System.Guid),
                        typeof(global::System.Collections.Generic.IReadOnlyList<global::System.Guid>),
                        typeof(global::System.Collections.Generic.IReadOnlyList<global::System.Guid>),
                        typeof(global::System.Collections.Generic.IReadOnlyList<MobileRowProjection>),
                        typeof(global::System.Collections.Generic.IReadOnlyList<MobileColumnProjection>),
                        typeof(global::System.Collections.Generic.IReadOnlyList<MobileExpanderProjection>),
                        typeof(MobileLayoutSpacing),
                        typeof(MobileLayoutGroupSize),
                        typeof(MobileLayoutGroupSize),
                        typeof(global::System.Collections.Generic.IReadOnlyDictionary<global::System.Guid, MobileControlSizing>),
                        typeof(global::System.Guid?)
                    ], modifiers: null),
                SerializeHandler = MobileLayoutRuntimeProjectionSerializeHandler
            };
            // The object description is handed to JsonMetadataServices, which returns metadata
            // bound to these options.
            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo<MobileLayoutRuntimeProjection>(options, objectInfo);
            // A null NumberHandling leaves number handling to the options.
            jsonTypeInfo.NumberHandling = default(JsonNumberHandling?);
        }
        // Set on both paths, matching the other Create_ methods.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
}
