/*
 * Provides System.Text.Json metadata and direct writers for several mobile layout records: column
 * sizing, the compilation manifest, control bindings and control sizing. For each record, a public
 * property caches the JsonTypeInfo that Options.GetTypeInfo resolves the first time it is read. A
 * Create_ method builds that info unless the options supply a custom converter. It wires up a
 * constructor-based creator, a property table, a constructor-parameter table and a serialize
 * handler. The serialize handlers write each object straight to a Utf8JsonWriter using the shared
 * PropName_ names, and pass nested values to the matching handlers in this context.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Telsaren.Mobile.Layout;

internal partial class MobileManifestJsonContext : JsonSerializerContext
{
    /// <summary>
    /// Writes a MobileColumnSizing as one JSON object with members in a fixed order: Spacing,
    /// FillHeight, then IsDefault. A null reference becomes the JSON null literal and ends the
    /// method early, so no empty object is produced. Callers that have already written a property
    /// name rely on exactly one value token being emitted.
    /// </summary>
    private void MobileColumnSizingSerializeHandler(Utf8JsonWriter writer, MobileColumnSizing? value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }
        writer.WriteStartObject();
        writer.WriteNumber(PropName_Spacing, value.Spacing);
        writer.WriteBoolean(PropName_FillHeight, value.FillHeight);
        writer.WriteBoolean(PropName_IsDefault, value.IsDefault);
        writer.WriteEndObject();
    }

    /// <summary>
    /// Lists Spacing and FillHeight as constructor parameters for reading. IsMemberInitializer
    /// marks each one as set through an object initializer rather than passed as a true constructor
    /// argument. Position picks the args slot, so a JSON "FillHeight" value lands in slot 1.
    /// </summary>
    private static JsonParameterInfoValues[] MobileColumnSizingCtorParamInit() => new JsonParameterInfoValues[]
    {
        new JsonParameterInfoValues
        {
            Name = "Spacing",
            ParameterType = typeof(double),
            Position = 0,
            IsNullable = false,
            IsMemberInitializer = true
        },
        new JsonParameterInfoValues
        {
            Name = "FillHeight",
            ParameterType = typeof(bool),
            Position = 1,
            IsNullable = false,
            IsMemberInitializer = true
        }
    };

    /// <summary>
    /// Caches the manifest's type info with ??=. The first read asks Options.GetTypeInfo, which
    /// ends up in Create_MobileCompilationManifest, and later reads return the stored field. The
    /// assignment is not atomic, so two threads reading it for the first time may each resolve the
    /// info before one result is kept.
    /// </summary>
    public JsonTypeInfo<MobileCompilationManifest> MobileCompilationManifest => _MobileCompilationManifest ??= (JsonTypeInfo<MobileCompilationManifest>)Options.GetTypeInfo(typeof(MobileCompilationManifest));

    /// <summary>
    /// Builds the read and write metadata for MobileCompilationManifest. If the options register a
    /// converter for this type, TryGetTypeInfoForRuntimeCustomConverter returns info built around
    /// that converter, and the object description below is skipped.
    /// </summary>
    private JsonTypeInfo<MobileCompilationManifest> Create_MobileCompilationManifest(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<MobileCompilationManifest>(options, out JsonTypeInfo<MobileCompilationManifest> jsonTypeInfo))
        {
            // ObjectCreator is null because the manifest is only built through its six-argument
            // constructor. The serializer collects JSON values into args in the slots given by
            // MobileCompilationManifestCtorParamInit and then calls this lambda. Each slot is cast
            // to its constructor type, so Position values that disagree with this order would
            // cause an InvalidCastException, for example a string landing in args[0].
            JsonObjectInfoValues<MobileCompilationManifest> objectInfo = new JsonObjectInfoValues<MobileCompilationManifest>
            {
                ObjectCreator = (Func<MobileCompilationManifest>?)null,
                ObjectWithParameterizedConstructorCreator = (object[] args) => new MobileCompilationManifest(
                    (int)args[0],
                    (string)args[1],
                    (MobileNavigationProjection)args[2],
                    (IReadOnlyList<MobilePageCompilationEntry>)args[3],
                    (IReadOnlyList<MobileImageReference>)args[4],
                    (IReadOnlyList<MobileResource>)args[5]),
                PropertyMetadataInitializer = (JsonSerializerContext _) => MobileCompilationManifestPropInit(options),
                ConstructorParameterMetadataInitializer = MobileCompilationManifestCtorParamInit,
                ConstructorAttributeProviderFactory = () => typeof(MobileCompilationManifest).GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[]
                {
                    typeof(int),
                    typeof(string),
                    typeof(MobileNavigationProjection),
                    typeof(IReadOnlyList<MobilePageCompilationEntry>),
                    typeof(IReadOnlyList<MobileImageReference>),
                    typeof(IReadOnlyList<MobileResource>)
                }, null),
                SerializeHandler = MobileCompilationManifestSerializeHandler
            };
            // Creates the object info from the description above. Setting NumberHandling to
            // default leaves number quoting and parsing to the options instead of a per-type
            // override.
            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
            jsonTypeInfo.NumberHandling = default;
        }
        // Runs after both branches, so even converter-backed info reports this context as the
        // resolver it came from.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Describes the manifest's six properties in the same order as the constructor parameters.
    /// Each getter casts the boxed object and reads the property. Each setter throws, because these
    /// properties are init-only; during reading, values reach the object through constructor
    /// parameters matched by name.
    /// </summary>
    private static JsonPropertyInfo[] MobileCompilationManifestPropInit(JsonSerializerOptions options)
    {
        JsonPropertyInfo[] array = new JsonPropertyInfo[6];
        JsonPropertyInfoValues<int> propertyInfo = new JsonPropertyInfoValues<int>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileCompilationManifest),
            Converter = null,
            Getter = (object obj) => ((MobileCompilationManifest)obj).Version,
            Setter = delegate
            {
                // Only reached if the serializer tries to assign Version after construction, which
                // happens only if the value cannot be bound to a constructor parameter.
                throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode.");
            },
            IgnoreCondition = default(JsonIgnoreCondition?),
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default(JsonNumberHandling?),
            PropertyName = "Version",
            JsonPropertyName = null,
            AttributeProviderFactory = () => typeof(MobileCompilationManifest).GetProperty("Version", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(int), global::System.Array.Empty<Type>(), null)
        };
        // Version is an int, so no nullability flags are needed; slot 0 matches constructor
        // position 0.
        array[0] = JsonMetadataServices.CreatePropertyInfo(options, propertyInfo);
        JsonPropertyInfoValues<string> propertyInfo2 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileCompilationManifest),
            Converter = null,
            Getter = (object obj) => ((MobileCompilationManifest)obj).FactoryModule,
            Setter = delegate
            {
                throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode.");
            },
            IgnoreCondition = default(JsonIgnoreCondition?),
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default(JsonNumberHandling?),
            PropertyName = "FactoryModule",
            JsonPropertyName = null,
            AttributeProviderFactory = () => typeof(MobileCompilationManifest).GetProperty("FactoryModule", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<Type>(), null)
        };
        array[1] = JsonMetadataServices.CreatePropertyInfo(options, propertyInfo2);
        // Marks FactoryModule as a non-nullable reference for both reading and writing. When the
        // options enforce nullable annotations, a null string in either direction raises an error
        // instead of passing through.
        array[1].IsGetNullable = false;
        array[1].IsSetNullable = false;
        JsonPropertyInfoValues<MobileNavigationProjection> propertyInfo3 = new JsonPropertyInfoValues<MobileNavigationProjection>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileCompilationManifest),
            Converter = null,
            Getter = (object obj) => ((MobileCompilationManifest)obj).Root,
            Setter = delegate
            {
                throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode.");
            },
            IgnoreCondition = default(JsonIgnoreCondition?),
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default(JsonNumberHandling?),
            PropertyName = "Root",
            JsonPropertyName = null,
            AttributeProviderFactory = () => typeof(MobileCompilationManifest).GetProperty("Root", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(MobileNavigationProjection), global::System.Array.Empty<Type>(), null)
        };
        // Root is a nested MobileNavigationProjection object and gets the same non-null flags as
        // FactoryModule.
        array[2] = JsonMetadataServices.CreatePropertyInfo(options, propertyInfo3);
        array[2].IsGetNullable = false;
        array[2].IsSetNullable = false;
        JsonPropertyInfoValues<IReadOnlyList<MobilePageCompilationEntry>> propertyInfo4 = new JsonPropertyInfoValues<IReadOnlyList<MobilePageCompilationEntry>>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileCompilationManifest),
            Converter = null,
            Getter = (object obj) => ((MobileCompilationManifest)obj).Pages,
            Setter = delegate
            {
                throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode.");
            },
            IgnoreCondition = default(JsonIgnoreCondition?),
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default(JsonNumberHandling?),
            PropertyName = "Pages",
            JsonPropertyName = null,
            AttributeProviderFactory = () => typeof(MobileCompilationManifest).GetProperty("Pages", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(IReadOnlyList<MobilePageCompilationEntry>), global::System.Array.Empty<Type>(), null)
        };
        // Pages, Images and Resources are read-only list interfaces. Their element metadata comes
        // from this context's type info for each list type, and each list is flagged as
        // non-nullable.
        array[3] = JsonMetadataServices.CreatePropertyInfo(options, propertyInfo4);
        array[3].IsGetNullable = false;
        array[3].IsSetNullable = false;
        JsonPropertyInfoValues<IReadOnlyList<MobileImageReference>> propertyInfo5 = new JsonPropertyInfoValues<IReadOnlyList<MobileImageReference>>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileCompilationManifest),
            Converter = null,
            Getter = (object obj) => ((MobileCompilationManifest)obj).Images,
            Setter = delegate
            {
                throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode.");
            },
            IgnoreCondition = default(JsonIgnoreCondition?),
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default(JsonNumberHandling?),
            PropertyName = "Images",
            JsonPropertyName = null,
            AttributeProviderFactory = () => typeof(MobileCompilationManifest).GetProperty("Images", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(IReadOnlyList<MobileImageReference>), global::System.Array.Empty<Type>(), null)
        };
        array[4] = JsonMetadataServices.CreatePropertyInfo(options, propertyInfo5);
        array[4].IsGetNullable = false;
        array[4].IsSetNullable = false;
        JsonPropertyInfoValues<IReadOnlyList<MobileResource>> propertyInfo6 = new JsonPropertyInfoValues<IReadOnlyList<MobileResource>>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileCompilationManifest),
            Converter = null,
            Getter = (object obj) => ((MobileCompilationManifest)obj).Resources,
            Setter = delegate
            {
                throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode.");
            },
            IgnoreCondition = default(JsonIgnoreCondition?),
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default(JsonNumberHandling?),
            PropertyName = "Resources",
            JsonPropertyName = null,
            AttributeProviderFactory = () => typeof(MobileCompilationManifest).GetProperty("Resources", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(IReadOnlyList<MobileResource>), global::System.Array.Empty<Type>(), null)
        };
        // Resources fills the last of the six slots; the array is fully populated before it is
        // returned.
        array[5] = JsonMetadataServices.CreatePropertyInfo(options, propertyInfo6);
        array[5].IsGetNullable = false;
        array[5].IsSetNullable = false;
        return array;
    }

    /// <summary>
    /// Writes the manifest members in this order: Version, FactoryModule, Root, Pages, Images,
    /// Resources. A null manifest is written as the JSON null literal. WriteString writes the JSON
    /// null literal when FactoryModule is null, since this path never checks IsGetNullable.
    /// </summary>
    private void MobileCompilationManifestSerializeHandler(Utf8JsonWriter writer, MobileCompilationManifest? value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }
        writer.WriteStartObject();
        writer.WriteNumber(PropName_Version, value.Version);
        writer.WriteString(PropName_FactoryModule, value.FactoryModule);
        // The property name is written first because MobileNavigationProjectionSerializeHandler
        // writes only a value. Skipping this call would leave a value without a name inside the
        // object, and the writer would reject it.
        writer.WritePropertyName(PropName_Root);
        MobileNavigationProjectionSerializeHandler(writer, value.Root);
        writer.WritePropertyName(PropName_Pages);
        // The list handlers write each collection as a JSON array, and each of them handles its
        // own null case.
        IReadOnlyListMobilePageCompilationEntrySerializeHandler(writer, value.Pages);
        writer.WritePropertyName(PropName_Images);
        IReadOnlyListMobileImageReferenceSerializeHandler(writer, value.Images);
        writer.WritePropertyName(PropName_Resources);
        IReadOnlyListMobileResourceSerializeHandler(writer, value.Resources);
        writer.WriteEndObject();
    }

    /// <summary>
    /// Maps JSON property names to the manifest constructor's six arguments by position.
    /// HasDefaultValue is false throughout, so if a property is missing from the JSON, its argument
    /// gets the type's default value: 0 for Version and null for the reference types.
    /// </summary>
    private static JsonParameterInfoValues[] MobileCompilationManifestCtorParamInit() => new JsonParameterInfoValues[]
    {
        new JsonParameterInfoValues
        {
            Name = "Version",
            ParameterType = typeof(int),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new JsonParameterInfoValues
        {
            Name = "FactoryModule",
            ParameterType = typeof(string),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new JsonParameterInfoValues
        {
            Name = "Root",
            ParameterType = typeof(MobileNavigationProjection),
            Position = 2,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new JsonParameterInfoValues
        {
            Name = "Pages",
            ParameterType = typeof(IReadOnlyList<MobilePageCompilationEntry>),
            Position = 3,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new JsonParameterInfoValues
        {
            Name = "Images",
            ParameterType = typeof(IReadOnlyList<MobileImageReference>),
            Position = 4,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new JsonParameterInfoValues
        {
            Name = "Resources",
            ParameterType = typeof(IReadOnlyList<MobileResource>),
            Position = 5,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        }
    };

    /// <summary>
    /// Caches MobileControlBinding type info the same lazy way as the manifest property: resolved
    /// through Options on first read, then stored in the field.
    /// </summary>
    public JsonTypeInfo<MobileControlBinding> MobileControlBinding => _MobileControlBinding ??= (JsonTypeInfo<MobileControlBinding>)Options.GetTypeInfo(typeof(MobileControlBinding));

    /// <summary>
    /// Follows the same steps as Create_MobileCompilationManifest: a custom converter takes
    /// priority, otherwise constructor-based object info is built, and in both cases
    /// OriginatingResolver is set to this context.
    /// </summary>
    private JsonTypeInfo<MobileControlBinding> Create_MobileControlBinding(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<MobileControlBinding>(options, out JsonTypeInfo<MobileControlBinding> jsonTypeInfo))
        {
            // Creates bindings only through the (Guid, string, string) constructor. args[0] must
            // be a boxed Guid, and args[1] and args[2] map to MemberName and TypeName in that
            // order.
            JsonObjectInfoValues<MobileControlBinding> objectInfo = new JsonObjectInfoValues<MobileControlBinding>
            {
                ObjectCreator = (Func<MobileControlBinding>?)null,
                ObjectWithParameterizedConstructorCreator = (object[] args) => new MobileControlBinding(
                    (Guid)args[0],
                    (string)args[1],
                    (string)args[2]),
                PropertyMetadataInitializer = (JsonSerializerContext _) => MobileControlBindingPropInit(options),
                ConstructorParameterMetadataInitializer = MobileControlBindingCtorParamInit,
                ConstructorAttributeProviderFactory = () => typeof(MobileControlBinding).GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[]
                {
                    typeof(Guid),
                    typeof(string),
                    typeof(string)
                }, null),
                SerializeHandler = MobileControlBindingSerializeHandler
            };
            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
            jsonTypeInfo.NumberHandling = default;
        }
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Describes three properties for MobileControlBinding: Id, MemberName and TypeName. All three
    /// are init-only, so their setters throw and reading relies on the constructor.
    /// </summary>
    private static JsonPropertyInfo[] MobileControlBindingPropInit(JsonSerializerOptions options)
    {
        JsonPropertyInfo[] array = new JsonPropertyInfo[3];
        JsonPropertyInfoValues<Guid> propertyInfo = new JsonPropertyInfoValues<Guid>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileControlBinding),
            Converter = null,
            Getter = (object obj) => ((MobileControlBinding)obj).Id,
            Setter = delegate
            {
                throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode.");
            },
            IgnoreCondition = default(JsonIgnoreCondition?),
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default(JsonNumberHandling?),
            PropertyName = "Id",
            JsonPropertyName = null,
            AttributeProviderFactory = () => typeof(MobileControlBinding).GetProperty("Id", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(Guid), global::System.Array.Empty<Type>(), null)
        };
        // Id is a Guid value type, so it gets no nullability flags.
        array[0] = JsonMetadataServices.CreatePropertyInfo(options, propertyInfo);
        JsonPropertyInfoValues<string> propertyInfo2 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileControlBinding),
            Converter = null,
            Getter = (object obj) => ((MobileControlBinding)obj).MemberName,
            Setter = delegate
            {
                throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode.");
            },
            IgnoreCondition = default(JsonIgnoreCondition?),
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default(JsonNumberHandling?),
            PropertyName = "MemberName",
            JsonPropertyName = null,
            AttributeProviderFactory = () => typeof(MobileControlBinding).GetProperty("MemberName", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<Type>(), null)
        };
        // MemberName and TypeName are both flagged non-nullable, so null in either of them can be
        // rejected when the options enforce annotations.
        array[1] = JsonMetadataServices.CreatePropertyInfo(options, propertyInfo2);
        array[1].IsGetNullable = false;
        array[1].IsSetNullable = false;
        JsonPropertyInfoValues<string> propertyInfo3 = new JsonPropertyInfoValues<string>
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(MobileControlBinding),
            Converter = null,
            Getter = (object obj) => ((MobileControlBinding)obj).TypeName,
            Setter = delegate
            {
                throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode.");
            },
            IgnoreCondition = default(JsonIgnoreCondition?),
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = default(JsonNumberHandling?),
            PropertyName = "TypeName",
            JsonPropertyName = null,
            AttributeProviderFactory = () => typeof(MobileControlBinding).GetProperty("TypeName", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, typeof(string), global::System.Array.Empty<Type>(), null)
        };
        array[2] = JsonMetadataServices.CreatePropertyInfo(options, propertyInfo3);
        array[2].IsGetNullable = false;
        array[2].IsSetNullable = false;
        return array;
    }

    /// <summary>
    /// Writes a binding as an object with Id, MemberName and TypeName, or the JSON null literal for
    /// a null binding.
    /// </summary>
    private void MobileControlBindingSerializeHandler(Utf8JsonWriter writer, MobileControlBinding? value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }
        writer.WriteStartObject();
        // The Guid overload of WriteString writes the standard hyphenated 36-character form, for
        // example "00000000-0000-0000-0000-000000000000" for an empty Guid.
        writer.WriteString(PropName_Id, value.Id);
        writer.WriteString(PropName_MemberName, value.MemberName);
        writer.WriteString(PropName_TypeName, value.TypeName);
        writer.WriteEndObject();
    }

    /// <summary>
    /// Constructor parameter table for bindings. Positions 0 to 2 must match the casts in the
    /// creator lambda, and the Name values must match the JSON property names for binding to work.
    /// </summary>
    private static JsonParameterInfoValues[] MobileControlBindingCtorParamInit() => new JsonParameterInfoValues[]
    {
        new JsonParameterInfoValues
        {
            Name = "Id",
            ParameterType = typeof(Guid),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new JsonParameterInfoValues
        {
            Name = "MemberName",
            ParameterType = typeof(string),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new JsonParameterInfoValues
        {
            Name = "TypeName",
            ParameterType = typeof(string),
            Position = 2,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        }
    };

    /// <summary>
    /// Caches the MobileControlSizing type info lazily through Options, in the same way as the
    /// other type info properties.
    /// </summary>
    public JsonTypeInfo<MobileControlSizing> MobileControlSizing => _MobileControlSizing ??= (JsonTypeInfo<MobileControlSizing>)Options.GetTypeInfo(typeof(MobileControlSizing));

    /// <summary>
    /// Builds control-sizing metadata unless a custom converter for MobileControlSizing is
    /// registered on the options.
    /// </summary>
    private JsonTypeInfo<MobileControlSizing> Create_MobileControlSizing(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<MobileControlSizing>(options, out JsonTypeInfo<MobileControlSizing> jsonTypeInfo))
        {
            // Unlike the other records, MobileControlSizing is built with its parameterless
            // constructor plus an object initializer. The six args slots hold initializer values
            // in this order: width mode, alignment, minimum and maximum width, then the nullable
            // preferred width and image maximum height. Casting a null slot to double? gives null,
            // while slots 2 and 3 must hold boxed doubles.
            JsonObjectInfoValues<MobileControlSizing> objectInfo = new JsonObjectInfoValues<MobileControlSizing>
            {
                ObjectCreator = (Func<MobileControlSizing>?)null,
                ObjectWithParameterizedConstructorCreator = (object[] args) => new MobileControlSizing
                {
                    WidthMode = (MobileWidthMode)args[0],
                    HorizontalAlignment = (MobileHorizontalAlignment)args[1],
                    MinimumWidth = (double)args[2],
                    MaximumWidth = (double)args[3],
                    PreferredWidth = (double?)args[4],
                    ImageMaximumHeight = (double?)args[5]
                },
                PropertyMetadataInitializer = (JsonSerializerContext _) => MobileControlSizingPropInit(options),
                ConstructorParameterMetadataInitializer = MobileControlSizingCtorParamInit,
                ConstructorAttributeProviderFactory = () => typeof(MobileControlSizing).GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, global::System.Array.Empty<Type>(), null),
                SerializeHandler = MobileControlSizingSerializeHandler
            };
            // Finalizes control-sizing object info. As with the other records, NumberHandling
            // stays at the default and OriginatingResolver is set to this context right after.
            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
            jsonTypeInfo.NumberHandling = default;
        }
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
}
