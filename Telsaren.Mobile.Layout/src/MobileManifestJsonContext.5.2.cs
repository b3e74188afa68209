#pragma warning disable IL2026, IL3050

namespace Telsaren.Mobile.Layout
{
    internal partial class MobileManifestJsonContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        /// <summary>
        /// Resolves on first access, then reuses the cached field. There is no lock, so two threads
        /// reading it for the first time may both call GetTypeInfo; either result ends up in the
        /// field.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileLayoutSpacing> MobileLayoutSpacing => _MobileLayoutSpacing ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileLayoutSpacing>)Options.GetTypeInfo(typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing));
        /// <summary>
        /// Same lazy cache for the enum's metadata. The enum is built by
        /// Create_MobileNavigationNodeKind as a plain value type, not an object with members.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileNavigationNodeKind> MobileNavigationNodeKind => _MobileNavigationNodeKind ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileNavigationNodeKind>)Options.GetTypeInfo(typeof(global::Telsaren.Mobile.Layout.MobileNavigationNodeKind));
        /// <summary>
        /// Same lazy cache for the tree-shaped navigation projection, whose Children-style last
        /// constructor argument is a list of this same type.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileNavigationProjection> MobileNavigationProjection => _MobileNavigationProjection ??= (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileNavigationProjection>)Options.GetTypeInfo(typeof(global::Telsaren.Mobile.Layout.MobileNavigationProjection));

        /// <summary>
        /// Describes eleven constructor parameters in positional order, 0 through 10. A
        /// deserializer that builds the runtime projection fills an args array by these positions,
        /// so reordering entries here without changing that constructor call would bind values to
        /// the wrong arguments. None of them declares a C# default value, and the collection and
        /// dictionary parameters are flagged non-nullable even though their DefaultValue is a null
        /// reference.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] MobileLayoutRuntimeProjectionCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]{
            new()
            {
                // Version is an int and PageId a Guid. Both are value types, so their DefaultValue
                // stays null rather than a typed default.
                Name = "Version",
                ParameterType = typeof(int),
                Position = 0,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "PageId",
                ParameterType = typeof(global::System.Guid),
                Position = 1,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "PrimaryControlIds",
                ParameterType = typeof(global::System.Collections.Generic.IReadOnlyList<global::System.Guid>),
                Position = 2,
                HasDefaultValue = false,
                DefaultValue = default(global::System.Collections.Generic.IReadOnlyList<global::System.Guid>),
                IsNullable = false,
            },
            new()
            {
                Name = "SecondaryControlIds",
                ParameterType = typeof(global::System.Collections.Generic.IReadOnlyList<global::System.Guid>),
                Position = 3,
                HasDefaultValue = false,
                DefaultValue = default(global::System.Collections.Generic.IReadOnlyList<global::System.Guid>),
                IsNullable = false,
            },
            new()
            {
                Name = "Rows",
                ParameterType = typeof(global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileRowProjection>),
                Position = 4,
                HasDefaultValue = false,
                DefaultValue = default(global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileRowProjection>),
                IsNullable = false,
            },
            new()
            {
                Name = "Columns",
                ParameterType = typeof(global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileColumnProjection>),
                Position = 5,
                HasDefaultValue = false,
                DefaultValue = default(global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileColumnProjection>),
                IsNullable = false,
            },
            new()
            {
                Name = "Expanders",
                ParameterType = typeof(global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileExpanderProjection>),
                Position = 6,
                HasDefaultValue = false,
                DefaultValue = default(global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileExpanderProjection>),
                IsNullable = false,
            },
            new()
            {
                Name = "Spacing",
                ParameterType = typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing),
                Position = 7,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "PrimaryGroupSize",
                ParameterType = typeof(global::Telsaren.Mobile.Layout.MobileLayoutGroupSize),
                Position = 8,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "SecondaryGroupSize",
                ParameterType = typeof(global::Telsaren.Mobile.Layout.MobileLayoutGroupSize),
                Position = 9,
                HasDefaultValue = false,
                DefaultValue = null,
                IsNullable = false,
            },
            new()
            {
                Name = "Sizing",
                ParameterType = typeof(global::System.Collections.Generic.IReadOnlyDictionary<global::System.Guid, global::Telsaren.Mobile.Layout.MobileControlSizing>),
                Position = 10,
                HasDefaultValue = false,
                DefaultValue = default(global::System.Collections.Generic.IReadOnlyDictionary<global::System.Guid, global::Telsaren.Mobile.Layout.MobileControlSizing>),
                IsNullable = false,
            },
        };

        /// <summary>
        /// Builds metadata for the spacing type, which is created through a parameterless
        /// constructor plus an object initializer rather than a positional constructor.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileLayoutSpacing> Create_MobileLayoutSpacing(global::System.Text.Json.JsonSerializerOptions options)
        {
            // If the options carry a converter for this type, that converter's info is used
            // unchanged. The object description below is then skipped, and only
            // OriginatingResolver is set.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Telsaren.Mobile.Layout.MobileLayoutSpacing>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileLayoutSpacing> jsonTypeInfo))
            {
                // Collects the pieces the serializer needs to build an object info: how to create
                // an instance, how to describe its properties and constructor inputs, and how to
                // write it directly.
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Telsaren.Mobile.Layout.MobileLayoutSpacing>
                {
                    // ObjectCreator is null, so no empty instance is ever made and filled in
                    // later. Every value must arrive through args, which are indexed by the
                    // positions in MobileLayoutSpacingCtorParamInit. For example, args[4] becomes
                    // InterGroupGap and args[5] becomes RowSpacing. All six properties are
                    // assigned on every construction, so any initializer defaults inside the type
                    // are always replaced by the args values. The constructor lookup passes an
                    // empty type array because it wants the parameterless constructor.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Telsaren.Mobile.Layout.MobileLayoutSpacing { PaddingTop = (double)args[0], PaddingLeading = (double)args[1], PaddingBottom = (double)args[2], PaddingTrailing = (double)args[3], InterGroupGap = (double)args[4], RowSpacing = (double)args[5] },
                    PropertyMetadataInitializer = _ => MobileLayoutSpacingPropInit(options),
                    ConstructorParameterMetadataInitializer = MobileLayoutSpacingCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, global::System.Array.Empty<global::System.Type>(), null),
                    SerializeHandler = MobileLayoutSpacingSerializeHandler,
                };

                // Turns the collected values into the final type info for the given options.
                // Property and parameter arrays are produced later through the initializer
                // delegates, not here.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Telsaren.Mobile.Layout.MobileLayoutSpacing>(options, objectInfo);
                // Null leaves number handling to whatever the options specify, rather than forcing
                // quoted or named-literal numbers for this type.
                jsonTypeInfo.NumberHandling = null;
            }

            // Marks this context as the source of the info, including infos that came from a
            // runtime converter.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Describes all seven readable members: six doubles in the same order as the constructor
        /// parameters, then IsDefault. The array size must match the count of entries filled below,
        /// or a slot stays null.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] MobileLayoutSpacingPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            // Seven slots, one more than the six constructor inputs, because IsDefault is read for
            // output but never supplied when building.
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[7];

            // Each entry pairs a getter with the member's name. A null JsonPropertyName means the
            // JSON name is the C# name, subject to any naming policy on the options.
            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<double>
            {
                // The getter casts the boxed object to read PaddingTop. The setter always throws
                // because the property is init-only and can only be given a value while the object
                // is created. That means deserialization must go through the args path in
                // Create_MobileLayoutSpacing, never through per-property assignment. The attribute
                // provider looks up the property by name and double type across public and
                // non-public instance members, and only runs when attributes are requested.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing),
                Converter = null,
                Getter = static obj => ((global::Telsaren.Mobile.Layout.MobileLayoutSpacing)obj).PaddingTop,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "PaddingTop",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing).GetProperty("PaddingTop", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(double), global::System.Array.Empty<global::System.Type>(), null),
            };

            // Slot 0 corresponds to constructor position 0, which keeps names, getters and args
            // indexes lined up.
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<double>(options, info0);

            // PaddingLeading follows the same init-only pattern, so its setter throws and its
            // value arrives as args[1].
            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<double>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing),
                Converter = null,
                Getter = static obj => ((global::Telsaren.Mobile.Layout.MobileLayoutSpacing)obj).PaddingLeading,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "PaddingLeading",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing).GetProperty("PaddingLeading", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(double), global::System.Array.Empty<global::System.Type>(), null),
            };

            // Slot 1 matches constructor position 1.
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<double>(options, info1);

            // PaddingBottom is read through the getter. On input it comes from args[2].
            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<double>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing),
                Converter = null,
                Getter = static obj => ((global::Telsaren.Mobile.Layout.MobileLayoutSpacing)obj).PaddingBottom,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "PaddingBottom",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing).GetProperty("PaddingBottom", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(double), global::System.Array.Empty<global::System.Type>(), null),
            };

            // Slot 2 matches constructor position 2.
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<double>(options, info2);

            // PaddingTrailing is read through the getter. On input it comes from args[3].
            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<double>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing),
                Converter = null,
                Getter = static obj => ((global::Telsaren.Mobile.Layout.MobileLayoutSpacing)obj).PaddingTrailing,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "PaddingTrailing",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing).GetProperty("PaddingTrailing", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(double), global::System.Array.Empty<global::System.Type>(), null),
            };

            // Slot 3 matches constructor position 3.
            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<double>(options, info3);

            // InterGroupGap is read through the getter. On input it comes from args[4].
            var info4 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<double>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing),
                Converter = null,
                Getter = static obj => ((global::Telsaren.Mobile.Layout.MobileLayoutSpacing)obj).InterGroupGap,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "InterGroupGap",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing).GetProperty("InterGroupGap", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(double), global::System.Array.Empty<global::System.Type>(), null),
            };

            // Slot 4 matches constructor position 4.
            properties[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<double>(options, info4);

            // RowSpacing is read through the getter. On input it comes from args[5].
            var info5 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<double>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing),
                Converter = null,
                Getter = static obj => ((global::Telsaren.Mobile.Layout.MobileLayoutSpacing)obj).RowSpacing,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "RowSpacing",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing).GetProperty("RowSpacing", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(double), global::System.Array.Empty<global::System.Type>(), null),
            };

            // Slot 5 matches constructor position 5, the last constructor-backed member.
            properties[5] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<double>(options, info5);

            // IsDefault is a bool with only a getter. Its value is computed by the type, written
            // on output and never passed in.
            var info6 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                // A null setter, unlike the throwing setters above, marks the member as read-only.
                // A matching JSON member on input has nothing to assign to, and no constructor
                // parameter receives it.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing),
                Converter = null,
                Getter = static obj => ((global::Telsaren.Mobile.Layout.MobileLayoutSpacing)obj).IsDefault,
                Setter = null,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "IsDefault",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing).GetProperty("IsDefault", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null),
            };

            // The last slot, index 6, holds IsDefault. It has no constructor position.
            properties[6] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info6);

            // Returns all seven descriptions. Their order here drives metadata-based writing when
            // the direct handler below is not used.
            return properties;
        }

        /// <summary>
        /// Writes the spacing object straight to the UTF-8 writer without going through the
        /// property metadata. The member order here must stay consistent with the property list if
        /// both paths are expected to produce the same output.
        /// </summary>
        private void MobileLayoutSpacingSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Telsaren.Mobile.Layout.MobileLayoutSpacing? value)
        {
            // A null instance becomes a JSON null literal instead of an empty object.
            if (value is null)
            {
                // Returning right after writing null keeps the writer from also opening an object.
                writer.WriteNullValue();
                return;
            }

            // The six numbers are written in constructor order. Utf8JsonWriter rejects NaN and
            // infinities for double values, so each must be finite.
            writer.WriteStartObject();
            // The PropName_ fields hold the member names used as JSON keys, so the keys match the
            // PropertyName values above.
            writer.WriteNumber(PropName_PaddingTop, value.PaddingTop);
            writer.WriteNumber(PropName_PaddingLeading, value.PaddingLeading);
            writer.WriteNumber(PropName_PaddingBottom, value.PaddingBottom);
            writer.WriteNumber(PropName_PaddingTrailing, value.PaddingTrailing);
            writer.WriteNumber(PropName_InterGroupGap, value.InterGroupGap);
            writer.WriteNumber(PropName_RowSpacing, value.RowSpacing);
            // IsDefault is written last as a JSON boolean computed from the instance, so a round
            // trip reads it back only through the type's own getter.
            writer.WriteBoolean(PropName_IsDefault, value.IsDefault);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Lists the six inputs in args order. IsMemberInitializer marks each one as an init-only
        /// property set in an object initializer, not a real constructor parameter. For example,
        /// JSON {"PaddingTop":8,"RowSpacing":4} places 8 at position 0 and 4 at position 5.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] MobileLayoutSpacingCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]{
            new()
            {
                // Name matching ties a JSON member to this entry, and Position fixes where its
                // value lands in args.
                Name = "PaddingTop",
                ParameterType = typeof(double),
                Position = 0,
                IsNullable = false,
                IsMemberInitializer = true,
            },
            new()
            {
                Name = "PaddingLeading",
                ParameterType = typeof(double),
                Position = 1,
                IsNullable = false,
                IsMemberInitializer = true,
            },
            new()
            {
                Name = "PaddingBottom",
                ParameterType = typeof(double),
                Position = 2,
                IsNullable = false,
                IsMemberInitializer = true,
            },
            new()
            {
                Name = "PaddingTrailing",
                ParameterType = typeof(double),
                Position = 3,
                IsNullable = false,
                IsMemberInitializer = true,
            },
            new()
            {
                Name = "InterGroupGap",
                ParameterType = typeof(double),
                Position = 4,
                IsNullable = false,
                IsMemberInitializer = true,
            },
            new()
            {
                Name = "RowSpacing",
                ParameterType = typeof(double),
                Position = 5,
                IsNullable = false,
                IsMemberInitializer = true,
            },
        };
        /// <summary>
        /// Builds metadata for the navigation node-kind enum as a single value with no members.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileNavigationNodeKind> Create_MobileNavigationNodeKind(global::System.Text.Json.JsonSerializerOptions options)
        {
            // As with the object types, a converter registered on the options wins. That is how a
            // string-enum converter supplied at runtime would take over.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Telsaren.Mobile.Layout.MobileNavigationNodeKind>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileNavigationNodeKind> jsonTypeInfo))
            {
                // Without a registered converter, the default enum converter for these options
                // reads and writes the enum by its numeric value.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::Telsaren.Mobile.Layout.MobileNavigationNodeKind>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.GetEnumConverter<global::Telsaren.Mobile.Layout.MobileNavigationNodeKind>(options));
            }

            // Sets this context as the origin for both the converter path and the default path.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        /// <summary>
        /// Builds metadata for a navigation node that carries its own list of child nodes, so
        /// reading or writing nests one level per tree depth.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileNavigationProjection> Create_MobileNavigationProjection(global::System.Text.Json.JsonSerializerOptions options)
        {
            // A converter registered on the options replaces everything below, including the
            // direct write handler.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Telsaren.Mobile.Layout.MobileNavigationProjection>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileNavigationProjection> jsonTypeInfo))
            {
                // The node has no parameterless route: ObjectCreator is null and every value goes
                // through the eight-argument constructor.
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Telsaren.Mobile.Layout.MobileNavigationProjection>
                {
                    // args[0] is a Guid and args[1] the node kind. args[2] and args[3] are
                    // strings, args[4] and args[6] are nullable Guids, args[5] is a nullable
                    // string, and args[7] is the child list of the same type. The constructor
                    // lookup lists typeof(string) for both string slots, because nullable
                    // reference annotations do not change the runtime type. Positions in
                    // MobileNavigationProjectionCtorParamInit must follow this exact order.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Telsaren.Mobile.Layout.MobileNavigationProjection((global::System.Guid)args[0], (global::Telsaren.Mobile.Layout.MobileNavigationNodeKind)args[1], (string)args[2], (string)args[3], (global::System.Guid?)args[4], (string?)args[5], (global::System.Guid?)args[6], (global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileNavigationProjection>)args[7]),
                    PropertyMetadataInitializer = _ => MobileNavigationProjectionPropInit(options),
                    ConstructorParameterMetadataInitializer = MobileNavigationProjectionCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileNavigationProjection).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, new global::System.Type[]{typeof(global::System.Guid), typeof(global::Telsaren.Mobile.Layout.MobileNavigationNodeKind), typeof(string), typeof(string), typeof(global::System.Guid?), typeof(string), typeof(global::System.Guid?), typeof(global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileNavigationProjection>)}, null),
                    SerializeHandler = MobileNavigationProjectionSerializeHandler,
                };

                // Combines the creator, initializers and write handler into the final type info
                // for these options.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Telsaren.Mobile.Layout.MobileNavigationProjection>(options, objectInfo);
                // Null leaves number handling to the options, as for the spacing type.
                jsonTypeInfo.NumberHandling = null;
            }

            // Sets this context as the origin before returning, whichever path produced the info.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
