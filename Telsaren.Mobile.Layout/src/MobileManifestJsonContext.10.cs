/*
 * Supplies System.Text.Json metadata for a manifest model whose declared root type is
 * MobileCompilationManifest. Each public property fetches a JsonTypeInfo from Options.GetTypeInfo
 * once and caches it in a private field. The private Create_ methods build metadata for one type
 * each: they keep whatever TryGetTypeInfoForRuntimeCustomConverter yields, and otherwise assemble
 * value metadata or object metadata from property, constructor-parameter and serialize-handler
 * pieces. Object types are read back through a constructor or member initializers, because their
 * settable properties are init-only. They are written by handlers that emit fields in a fixed
 * order and hand nested values to other handlers. The class attributes reject unknown JSON members
 * on reading and cap nesting at 32 levels.
 */
#nullable disable
#pragma warning disable CS0162 // Unreachable code detected
#pragma warning disable CS0219 // Variable is assigned but its value is never used
#pragma warning disable CS8524 // Switch expression does not cover all possible values of its input type

namespace Telsaren.Mobile.Layout
{
    [global::System.Text.Json.Serialization.JsonSourceGenerationOptionsAttribute(UnmappedMemberHandling = global::System.Text.Json.Serialization.JsonUnmappedMemberHandling.Disallow, MaxDepth = 32)]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Telsaren.Mobile.Layout.MobileCompilationManifest))]
    [global::System.CodeDom.Compiler.GeneratedCode("System.Text.Json.SourceGeneration", "10.0.14.37416")]
    internal partial class MobileManifestJsonContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        /// <summary>
        /// These 43 fields cache the metadata behind the public properties, one field per type.
        /// Each stays null until its property is first read, and from then on holds the instance
        /// that Options.GetTypeInfo returned.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool> _Boolean;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<byte[]> _ByteArray;
        /// <summary>
        /// The double and double? caches are separate because the nullable form needs its own
        /// converter, which wraps the plain one, as Create_NullableDouble shows.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double> _Double;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double?> _NullableDouble;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileColumnProjection> _MobileColumnProjection;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileColumnSizing> _MobileColumnSizing;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileCompilationManifest> _MobileCompilationManifest;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileControlBinding> _MobileControlBinding;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileControlSizing> _MobileControlSizing;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileExpanderProjection> _MobileExpanderProjection;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileExpanderSizing> _MobileExpanderSizing;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileHorizontalAlignment> _MobileHorizontalAlignment;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileImageReference> _MobileImageReference;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileImageVariantReference> _MobileImageVariantReference;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileLayoutGroupSize> _MobileLayoutGroupSize;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileLayoutRuntimeProjection> _MobileLayoutRuntimeProjection;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileLayoutSpacing> _MobileLayoutSpacing;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileNavigationNodeKind> _MobileNavigationNodeKind;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileNavigationProjection> _MobileNavigationProjection;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobilePageCompilationEntry> _MobilePageCompilationEntry;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileResource> _MobileResource;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileRowProjection> _MobileRowProjection;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileRowSizing> _MobileRowSizing;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileWidthMode> _MobileWidthMode;
        /// <summary>
        /// The dictionary slots are keyed by Guid. In JSON such a map is an object whose property
        /// names are the Guid values in text form, so a key that is not valid Guid text cannot be
        /// read back.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<global::System.Guid, global::Telsaren.Mobile.Layout.MobileColumnProjection>> _IReadOnlyDictionaryGuidMobileColumnProjection;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<global::System.Guid, global::Telsaren.Mobile.Layout.MobileControlSizing>> _IReadOnlyDictionaryGuidMobileControlSizing;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<global::System.Guid, global::Telsaren.Mobile.Layout.MobileExpanderProjection>> _IReadOnlyDictionaryGuidMobileExpanderProjection;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyDictionary<global::System.Guid, global::Telsaren.Mobile.Layout.MobileRowProjection>> _IReadOnlyDictionaryGuidMobileRowProjection;
        /// <summary>
        /// The list slots use the read-only interface types. When reading, the serializer has to
        /// choose a concrete collection to put behind each interface; for IReadOnlyList&lt;T&gt; it
        /// creates a List&lt;T&gt;.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileColumnProjection>> _IReadOnlyListMobileColumnProjection;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileControlBinding>> _IReadOnlyListMobileControlBinding;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileExpanderProjection>> _IReadOnlyListMobileExpanderProjection;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileImageReference>> _IReadOnlyListMobileImageReference;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileImageVariantReference>> _IReadOnlyListMobileImageVariantReference;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileNavigationProjection>> _IReadOnlyListMobileNavigationProjection;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobilePageCompilationEntry>> _IReadOnlyListMobilePageCompilationEntry;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileResource>> _IReadOnlyListMobileResource;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileRowProjection>> _IReadOnlyListMobileRowProjection;
        /// <summary>
        /// The Guid list slot is the metadata behind ChildIds in MobileColumnProjection.
        /// IReadOnlyListGuidSerializeHandler writes that list.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::System.Guid>> _IReadOnlyListGuid;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Guid> _Guid;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Guid?> _NullableGuid;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<int> _Int32;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<int?> _NullableInt32;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<string> _String;

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool> Boolean
        {
            // Only a read that finds the field null calls Options.GetTypeInfo, and later reads
            // return the cached instance. The cast throws InvalidCastException if the options
            // resolve typeof(bool) to metadata of another generic type.
            get => _Boolean ?? (_Boolean = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool>)Options.GetTypeInfo(typeof(bool)));
        }

        /// <summary>
        /// Builds the metadata for bool as a value type, with no property list, because a bool is a
        /// single JSON literal, true or false, rather than an object.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool> Create_Boolean(global::System.Text.Json.JsonSerializerOptions options)
        {
            // If TryGetTypeInfoForRuntimeCustomConverter produces metadata, that result is used as
            // it is. The built-in boolean converter is attached only when the call returns false.
            if (!TryGetTypeInfoForRuntimeCustomConverter<bool>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool> jsonTypeInfo))
            {
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<bool>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.BooleanConverter);
            }
            // OriginatingResolver is set on both branches, so metadata from the custom-converter
            // path is also recorded as coming from this context.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<byte[]> ByteArray
        {
            // This works the same way as the Boolean property: the first read calls
            // Options.GetTypeInfo and stores the result, and every later read returns the stored
            // instance.
            get => _ByteArray ?? (_ByteArray = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<byte[]>)Options.GetTypeInfo(typeof(byte[])));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<byte[]> Create_ByteArray(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<byte[]>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<byte[]> jsonTypeInfo))
            {
                // ByteArrayConverter writes a byte[] as one Base64 JSON string, not as an array of
                // numbers. For example, a 3-byte array becomes a 4-character string.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<byte[]>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.ByteArrayConverter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double> Double
        {
            // This cached metadata serves the plain double properties, such as Spacing in
            // MobileColumnSizing.
            get => _Double ?? (_Double = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double>)Options.GetTypeInfo(typeof(double)));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double> Create_Double(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<double>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double> jsonTypeInfo))
            {
                // DoubleConverter reads and writes plain JSON numbers. NaN and infinities are
                // refused unless the options' number handling allows named floating-point
                // literals; nothing in this file overrides that setting for double.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<double>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.DoubleConverter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double?> NullableDouble
        {
            // This is kept apart from Double because null has to round-trip. The two caches never
            // share an instance.
            get => _NullableDouble ?? (_NullableDouble = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double?>)Options.GetTypeInfo(typeof(double?)));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double?> Create_NullableDouble(global::System.Text.Json.JsonSerializerOptions options)
        {
            // The custom-converter check runs first here too, so a converter found for double?
            // replaces the wrapped default built below.
            if (!TryGetTypeInfoForRuntimeCustomConverter<double?>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<double?> jsonTypeInfo))
            {
                // The nullable converter wraps the plain double converter. A JSON null becomes a
                // null double?, and any number goes through the double converter, so 2.5 is read
                // as 2.5.
                global::System.Text.Json.Serialization.JsonConverter converter = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.GetNullableConverter<double>(options);
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<double?>(options, converter);
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileColumnProjection> MobileColumnProjection
        {
            // The first read caches the metadata for MobileColumnProjection. Other code in this
            // context can then reuse the same instance instead of looking it up again.
            get => _MobileColumnProjection ?? (_MobileColumnProjection = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileColumnProjection>)Options.GetTypeInfo(typeof(global::Telsaren.Mobile.Layout.MobileColumnProjection)));
        }

        /// <summary>
        /// Builds the metadata for MobileColumnProjection as an object that is created through its
        /// three-argument constructor and described by three properties.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileColumnProjection> Create_MobileColumnProjection(global::System.Text.Json.JsonSerializerOptions options)
        {
            // If no converter comes back, the type is described field by field below. If one does,
            // none of the object metadata is built.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Telsaren.Mobile.Layout.MobileColumnProjection>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileColumnProjection> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Telsaren.Mobile.Layout.MobileColumnProjection> objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Telsaren.Mobile.Layout.MobileColumnProjection>
                {
                    // ObjectCreator is null, so no parameterless creation is offered. Reading goes
                    // through the three-argument constructor. Its args array is filled by
                    // parameter Position, so args[0] is the Id Guid, args[1] the ChildIds list and
                    // args[2] the Sizing object. PropertyMetadataInitializer captures options, so
                    // the property metadata is built against the same options as this type. The
                    // constructor lookup matches on exactly these three parameter types.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Telsaren.Mobile.Layout.MobileColumnProjection((global::System.Guid)args[0], (global::System.Collections.Generic.IReadOnlyList<global::System.Guid>)args[1], (global::Telsaren.Mobile.Layout.MobileColumnSizing)args[2]),
                    PropertyMetadataInitializer = _ => MobileColumnProjectionPropInit(options),
                    ConstructorParameterMetadataInitializer = static () => MobileColumnProjectionCtorParamInit(),
                    ConstructorAttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileColumnProjection).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, new global::System.Type[]{typeof(global::System.Guid), typeof(global::System.Collections.Generic.IReadOnlyList<global::System.Guid>), typeof(global::Telsaren.Mobile.Layout.MobileColumnSizing)}, null),
                    SerializeHandler = MobileColumnProjectionSerializeHandler,
                };

                // CreateObjectInfo combines the creator, the two initializer callbacks and
                // SerializeHandler into one JsonTypeInfo for the type.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Telsaren.Mobile.Layout.MobileColumnProjection>(options, objectInfo);
                // A null NumberHandling sets no type-level rule, so numbers inside this object
                // follow the options and any per-property settings.
                jsonTypeInfo.NumberHandling = null;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Describes the three JSON properties in the order the constructor takes them. Each array
        /// index equals the Position of the parameter with the same name in
        /// MobileColumnProjectionCtorParamInit.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] MobileColumnProjectionPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            // The array length must equal the number of infoN blocks below. A slot left unfilled
            // would stay null in the returned array.
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[3];

            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Guid> info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Guid>
            {
                // Getter reads Id when writing. Setter throws because Id is init-only, so a value
                // read from JSON reaches the object only through the constructor argument.
                // JsonPropertyName is null, so the JSON name comes from PropertyName passed
                // through the options' naming policy. IgnoreCondition is left at its default, so
                // Id is never skipped by a per-property ignore rule.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileColumnProjection),
                Converter = null,
                Getter = static obj => ((global::Telsaren.Mobile.Layout.MobileColumnProjection)obj).Id,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default(global::System.Text.Json.Serialization.JsonIgnoreCondition?),
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default(global::System.Text.Json.Serialization.JsonNumberHandling?),
                PropertyName = "Id",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileColumnProjection).GetProperty("Id", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Guid), global::System.Array.Empty<global::System.Type>(), null),
            };

            // Id is a Guid value type, so unlike the reference-typed properties below it gets no
            // nullability flags.
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Guid>(options, info0);

            // ChildIds uses the same init-only pattern: it can be read for output, but its value
            // on input comes only from constructor argument 1.
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyList<global::System.Guid>> info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.IReadOnlyList<global::System.Guid>>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileColumnProjection),
                Converter = null,
                Getter = static obj => ((global::Telsaren.Mobile.Layout.MobileColumnProjection)obj).ChildIds,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default(global::System.Text.Json.Serialization.JsonIgnoreCondition?),
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default(global::System.Text.Json.Serialization.JsonNumberHandling?),
                PropertyName = "ChildIds",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileColumnProjection).GetProperty("ChildIds", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Collections.Generic.IReadOnlyList<global::System.Guid>), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::System.Collections.Generic.IReadOnlyList<global::System.Guid>>(options, info1);
            // These flags mark ChildIds as non-nullable for both get and set. When the options
            // respect nullable annotations, a null list is rejected on writing and on reading;
            // when they don't, null passes through.
            properties[1].IsGetNullable = false;
            properties[1].IsSetNullable = false;

            // Sizing is a nested object property. Its own metadata and SerializeHandler come from
            // the MobileColumnSizing members further down.
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Telsaren.Mobile.Layout.MobileColumnSizing> info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Telsaren.Mobile.Layout.MobileColumnSizing>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileColumnProjection),
                Converter = null,
                Getter = static obj => ((global::Telsaren.Mobile.Layout.MobileColumnProjection)obj).Sizing,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default(global::System.Text.Json.Serialization.JsonIgnoreCondition?),
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default(global::System.Text.Json.Serialization.JsonNumberHandling?),
                PropertyName = "Sizing",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileColumnProjection).GetProperty("Sizing", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::Telsaren.Mobile.Layout.MobileColumnSizing), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Telsaren.Mobile.Layout.MobileColumnSizing>(options, info2);
            // Sizing gets the same non-nullable marking as ChildIds, so under nullable-annotation
            // checking a JSON null for Sizing fails instead of reaching the constructor.
            properties[2].IsGetNullable = false;
            properties[2].IsSetNullable = false;
            // The array is returned in Id, ChildIds, Sizing order, the same order the serialize
            // handler writes.
            return properties;
        }

        /// <summary>
        /// Writes a MobileColumnProjection directly to the writer, using the PropName_ values for
        /// the property names. Fields always come out in the order Id, ChildIds, Sizing.
        /// </summary>
        private void MobileColumnProjectionSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Telsaren.Mobile.Layout.MobileColumnProjection value)
        {
            // A null projection is written as the JSON literal null, not as an empty object, so
            // whatever holds it still gets exactly one JSON value.
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            // Everything between WriteStartObject and WriteEndObject has to be balanced. An
            // exception partway through leaves the writer inside an open object.
            writer.WriteStartObject();
            // The Guid overload of WriteString writes the value as a quoted string in the standard
            // hyphenated 36-character form.
            writer.WriteString(PropName_Id, value.Id);
            writer.WritePropertyName(PropName_ChildIds);
            // Each nested value is handed to its own handler right after its property name is
            // written, so each of those handlers must write exactly one JSON value, or null, as
            // MobileColumnSizingSerializeHandler does.
            IReadOnlyListGuidSerializeHandler(writer, value.ChildIds);
            writer.WritePropertyName(PropName_Sizing);
            MobileColumnSizingSerializeHandler(writer, value.Sizing);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Links each JSON property to a constructor slot. The Name values match the PropertyName
        /// values in MobileColumnProjectionPropInit, and that match is how a JSON member named
        /// ChildIds reaches args[1].
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] MobileColumnProjectionCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                // No default value is recorded. If Id is absent from the JSON, the constructor
                // gets the type's default unless the options require constructor parameters to be
                // present.
                Name = "Id",
                ParameterType = typeof(global::System.Guid),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                // IsNullable false matches the non-nullable property flags, so a JSON null here
                // can be refused when nullable annotations are respected.
                Name = "ChildIds",
                ParameterType = typeof(global::System.Collections.Generic.IReadOnlyList<global::System.Guid>),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                // Position 2 must stay in step with the cast of args[2] in the creator. Reordering
                // one without the other would hand a value to the wrong parameter.
                Name = "Sizing",
                ParameterType = typeof(global::Telsaren.Mobile.Layout.MobileColumnSizing),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false
            }
        };

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileColumnSizing> MobileColumnSizing
        {
            // Caches the sizing metadata. MobileColumnProjection's Sizing property uses the same
            // type.
            get => _MobileColumnSizing ?? (_MobileColumnSizing = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileColumnSizing>)Options.GetTypeInfo(typeof(global::Telsaren.Mobile.Layout.MobileColumnSizing)));
        }

        /// <summary>
        /// Builds metadata for MobileColumnSizing. Unlike the projection, it is constructed without
        /// arguments and filled through init-only members.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileColumnSizing> Create_MobileColumnSizing(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Telsaren.Mobile.Layout.MobileColumnSizing>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileColumnSizing> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Telsaren.Mobile.Layout.MobileColumnSizing> objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Telsaren.Mobile.Layout.MobileColumnSizing>
                {
                    // This creator calls no parameterized constructor. It runs the parameterless
                    // one and then sets Spacing from args[0] and FillHeight from args[1] as init
                    // members. Reading Spacing 12.5 and FillHeight false yields an object holding
                    // 12.5 and false. For this reason the attribute lookup searches for the
                    // constructor with an empty parameter-type list.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Telsaren.Mobile.Layout.MobileColumnSizing{ Spacing = (double)args[0], FillHeight = (bool)args[1] },
                    PropertyMetadataInitializer = _ => MobileColumnSizingPropInit(options),
                    ConstructorParameterMetadataInitializer = static () => MobileColumnSizingCtorParamInit(),
                    ConstructorAttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileColumnSizing).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, global::System.Array.Empty<global::System.Type>(), null),
                    SerializeHandler = MobileColumnSizingSerializeHandler,
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Telsaren.Mobile.Layout.MobileColumnSizing>(options, objectInfo);
                // As with the projection, no type-level number rule is set, so Spacing is parsed
                // according to the options.
                jsonTypeInfo.NumberHandling = null;
            }
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Describes three properties although only two can be supplied on input. IsDefault has no
        /// setter and is only produced on output.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] MobileColumnSizingPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            // The length is 3 and covers IsDefault as well, even though only two
            // constructor-parameter entries exist for this type.
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[3];

            // Spacing is init-only. On input its value comes through the member-initializer slot
            // args[0], not through this Setter, which throws if it is called.
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<double> info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<double>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileColumnSizing),
                Converter = null,
                Getter = static obj => ((global::Telsaren.Mobile.Layout.MobileColumnSizing)obj).Spacing,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default(global::System.Text.Json.Serialization.JsonIgnoreCondition?),
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default(global::System.Text.Json.Serialization.JsonNumberHandling?),
                PropertyName = "Spacing",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileColumnSizing).GetProperty("Spacing", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(double), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<double>(options, info0);

            // FillHeight follows the same pattern as Spacing, and its input value comes from
            // args[1].
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool> info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileColumnSizing),
                Converter = null,
                Getter = static obj => ((global::Telsaren.Mobile.Layout.MobileColumnSizing)obj).FillHeight,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default(global::System.Text.Json.Serialization.JsonIgnoreCondition?),
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default(global::System.Text.Json.Serialization.JsonNumberHandling?),
                PropertyName = "FillHeight",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileColumnSizing).GetProperty("FillHeight", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info1);

            // IsDefault has a getter and a null Setter. It is written from whatever the getter
            // returns at write time, and it has no constructor or initializer slot, so it cannot
            // be set when reading.
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool> info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileColumnSizing),
                Converter = null,
                Getter = static obj => ((global::Telsaren.Mobile.Layout.MobileColumnSizing)obj).IsDefault,
                Setter = null,
                IgnoreCondition = default(global::System.Text.Json.Serialization.JsonIgnoreCondition?),
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default(global::System.Text.Json.Serialization.JsonNumberHandling?),
                PropertyName = "IsDefault",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileColumnSizing).GetProperty("IsDefault", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null),
            };

            // IsDefault gets no nullability flags because bool is a value type.
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info2);
            return properties;
        }

        /// <summary>
        /// Writes the sizing object as Spacing, FillHeight, IsDefault in that order. A null
        /// instance becomes the JSON literal null.
        /// </summary>
        private void MobileColumnSizingSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Telsaren.Mobile.Layout.MobileColumnSizing value)
        {
            if (value is null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            // WriteNumber with a double refuses NaN and infinities, so a non-finite Spacing makes
            // this handler throw instead of writing output.
            writer.WriteNumber(PropName_Spacing, value.Spacing);
            writer.WriteBoolean(PropName_FillHeight, value.FillHeight);
            // IsDefault is recomputed by its getter on each call, so two writes of instances with
            // the same Spacing and FillHeight produce the same value here only if the getter
            // depends on nothing else.
            writer.WriteBoolean(PropName_IsDefault, value.IsDefault);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Only Spacing and FillHeight appear here. IsMemberInitializer marks them as
        /// object-initializer assignments rather than constructor arguments, which matches the
        /// creator in Create_MobileColumnSizing.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] MobileColumnSizingCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                // Position 0 makes Spacing args[0], the value that the creator casts to double.
                Name = "Spacing",
                ParameterType = typeof(double),
                Position = 0,
                IsNullable = false,
                IsMemberInitializer = true
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues
            {
                // Position 1 makes FillHeight args[1], the value that the creator casts to bool.
                Name = "FillHeight",
                ParameterType = typeof(bool),
                Position = 1,
                IsNullable = false,
                IsMemberInitializer = true
            }
        };

        /// <summary>
        /// Defines the source generated JSON serialization contract metadata for a given type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileCompilationManifest> MobileCompilationManifest
        {
            // MobileCompilationManifest is the type named in the class's JsonSerializable
            // attribute, and this property caches its metadata the same way as the other
            // properties.
            get => _MobileCompilationManifest ?? (_MobileCompilationManifest = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileCompilationManifest>)Options.GetTypeInfo(typeof(global::Telsaren.Mobile.Layout.MobileCompilationManifest)));
        }
        /// <summary>
        /// Combines public and non-public instance members, the same set that each reflection
        /// lookup in this file spells out inline for constructors and properties.
        /// </summary>
        private const global::System.Reflection.BindingFlags InstanceMemberBindingFlags = global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance;
    }
}
