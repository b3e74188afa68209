/*
 * Supplies System.Text.Json metadata and writers for a mobile layout runtime projection, its
 * spacing values, navigation tree nodes and the navigation node kind enum, as part of a serializer
 * context that also acts as a type info resolver. Public type info properties cache what
 * Options.GetTypeInfo returns, and that lookup reaches the Create_ methods here. Each Create_
 * method first lets a custom converter in the options take over; otherwise it builds object or
 * enum metadata, and in both cases it records this context as the originating resolver. Reading
 * builds objects from a positional args array whose indexes must line up with the parameter
 * metadata arrays. Writing goes through the SerializeHandler methods, which emit properties in a
 * fixed order using the PropName_ encoded names and pass nested values either to a sibling handler
 * or to JsonSerializer with a matching type info.
 */
using System;
using System.Buffers;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
namespace Telsaren.Mobile.Layout
{
    internal partial class MobileManifestJsonContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        /// <summary>
        /// Writes a MobileLayoutRuntimeProjection as one JSON object in a fixed order: version,
        /// page id, the two control id lists, rows, columns, expanders, spacing, the two group
        /// sizes, sizing, an optional footer row id, then the three maps. Lists, spacing and group
        /// sizes are passed straight to handler methods on the same writer. The dictionaries and
        /// the nullable footer id go through JsonSerializer.Serialize with a type info property.
        /// Each WritePropertyName has to be followed by exactly one value before the next name is
        /// written.
        /// </summary>
        private void MobileLayoutRuntimeProjectionSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Telsaren.Mobile.Layout.MobileLayoutRuntimeProjection? value)
        {
            // A null projection becomes a JSON null literal, not an empty object, and nothing else
            // is written for it.
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            // Version goes out as a plain JSON number. PageId is a Guid, which Utf8JsonWriter
            // writes as a quoted string in its 36-character hyphenated form.
            writer.WriteNumber(PropName_Version, value.Version);
            writer.WriteString(PropName_PageId, value.PageId);
            writer.WritePropertyName(PropName_PrimaryControlIds);
            // The id lists are written by calling the list handler directly rather than through
            // JsonSerializer, so whatever that handler emits becomes the value of the property
            // name written just above.
            IReadOnlyListGuidSerializeHandler(writer, value.PrimaryControlIds);
            writer.WritePropertyName(PropName_SecondaryControlIds);
            IReadOnlyListGuidSerializeHandler(writer, value.SecondaryControlIds);
            writer.WritePropertyName(PropName_Rows);
            IReadOnlyListMobileRowProjectionSerializeHandler(writer, value.Rows);
            writer.WritePropertyName(PropName_Columns);
            IReadOnlyListMobileColumnProjectionSerializeHandler(writer, value.Columns);
            writer.WritePropertyName(PropName_Expanders);
            IReadOnlyListMobileExpanderProjectionSerializeHandler(writer, value.Expanders);
            writer.WritePropertyName(PropName_Spacing);
            // Spacing and both group sizes also use direct handler calls. For spacing this is
            // MobileLayoutSpacingSerializeHandler below, which writes a JSON null when the value
            // is null.
            MobileLayoutSpacingSerializeHandler(writer, value.Spacing);
            writer.WritePropertyName(PropName_PrimaryGroupSize);
            MobileLayoutGroupSizeSerializeHandler(writer, value.PrimaryGroupSize);
            writer.WritePropertyName(PropName_SecondaryGroupSize);
            MobileLayoutGroupSizeSerializeHandler(writer, value.SecondaryGroupSize);
            writer.WritePropertyName(PropName_Sizing);
            // The sizing dictionary is handed to JsonSerializer with the
            // IReadOnlyDictionaryGuidMobileControlSizing type info, so its Guid keys become JSON
            // property names and each value is written with that type info's element metadata.
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.Sizing, IReadOnlyDictionaryGuidMobileControlSizing);
            // FooterRowId is the one member that can be left out: when it has no value, neither
            // its name nor a null is written. On reading, a missing property falls back to the
            // null default declared for constructor parameter 11 below, so a footer id that was
            // left out reads back as null.
            global::System.Guid? __value_FooterRowId = value.FooterRowId;
            if (__value_FooterRowId != null)
            {
                writer.WritePropertyName(PropName_FooterRowId);
                // Written through the NullableGuid type info. The value is known to be non-null at
                // this point, so the output is a quoted Guid string.
                global::System.Text.Json.JsonSerializer.Serialize(writer, __value_FooterRowId, NullableGuid);
            }

            // RowMap, ColumnMap and ExpanderMap are written last, after the optional footer id.
            // The constructor parameter list below has no entries with these three names, so they
            // are not among the values passed to the constructor when reading.
            writer.WritePropertyName(PropName_RowMap);
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.RowMap, IReadOnlyDictionaryGuidMobileRowProjection);
            writer.WritePropertyName(PropName_ColumnMap);
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.ColumnMap, IReadOnlyDictionaryGuidMobileColumnProjection);
            writer.WritePropertyName(PropName_ExpanderMap);
            global::System.Text.Json.JsonSerializer.Serialize(writer, value.ExpanderMap, IReadOnlyDictionaryGuidMobileExpanderProjection);
            // Closes the object opened at the start of the handler.
            writer.WriteEndObject();
        }

        /// <summary>
        /// Describes the twelve constructor parameters used to build a
        /// MobileLayoutRuntimeProjection when reading. Position is the index into the args array
        /// given to the object creator, so the entry order, the Position values and the
        /// constructor's own parameter order must agree. Example: a Spacing value read from JSON is
        /// stored at args[7] and becomes the eighth constructor argument.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] MobileLayoutRuntimeProjectionCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues {
                // All entries except FooterRowId have HasDefaultValue false and IsNullable false.
                Name = "Version", ParameterType = typeof(int), Position = 0, HasDefaultValue = false, DefaultValue = null, IsNullable = false
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues {
                Name = "PageId", ParameterType = typeof(global::System.Guid), Position = 1, HasDefaultValue = false, DefaultValue = null, IsNullable = false
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues {
                Name = "PrimaryControlIds", ParameterType = typeof(global::System.Collections.Generic.IReadOnlyList<global::System.Guid>), Position = 2, HasDefaultValue = false, DefaultValue = null, IsNullable = false
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues {
                Name = "SecondaryControlIds", ParameterType = typeof(global::System.Collections.Generic.IReadOnlyList<global::System.Guid>), Position = 3, HasDefaultValue = false, DefaultValue = null, IsNullable = false
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues {
                Name = "Rows", ParameterType = typeof(global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileRowProjection>), Position = 4, HasDefaultValue = false, DefaultValue = null, IsNullable = false
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues {
                Name = "Columns", ParameterType = typeof(global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileColumnProjection>), Position = 5, HasDefaultValue = false, DefaultValue = null, IsNullable = false
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues {
                Name = "Expanders", ParameterType = typeof(global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileExpanderProjection>), Position = 6, HasDefaultValue = false, DefaultValue = null, IsNullable = false
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues {
                Name = "Spacing", ParameterType = typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing), Position = 7, HasDefaultValue = false, DefaultValue = null, IsNullable = false
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues {
                Name = "PrimaryGroupSize", ParameterType = typeof(global::Telsaren.Mobile.Layout.MobileLayoutGroupSize), Position = 8, HasDefaultValue = false, DefaultValue = null, IsNullable = false
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues {
                Name = "SecondaryGroupSize", ParameterType = typeof(global::Telsaren.Mobile.Layout.MobileLayoutGroupSize), Position = 9, HasDefaultValue = false, DefaultValue = null, IsNullable = false
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues {
                Name = "Sizing", ParameterType = typeof(global::System.Collections.Generic.IReadOnlyDictionary<global::System.Guid, global::Telsaren.Mobile.Layout.MobileControlSizing>), Position = 10, HasDefaultValue = false, DefaultValue = null, IsNullable = false
            },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues {
                // FooterRowId is the only parameter that is nullable and has a default value,
                // null. This matches the writer above, which leaves the property out when it has
                // no value.
                Name = "FooterRowId", ParameterType = typeof(global::System.Guid?), Position = 11, HasDefaultValue = true, DefaultValue = null, IsNullable = true
            }
        };

        /// <summary>
        /// Returns the spacing type info. On first use it asks Options.GetTypeInfo and keeps the
        /// cast result in _MobileLayoutSpacing, so later reads return the stored instance without
        /// another lookup.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileLayoutSpacing> MobileLayoutSpacing => _MobileLayoutSpacing ?? (_MobileLayoutSpacing = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileLayoutSpacing>)Options.GetTypeInfo(typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing)));

        /// <summary>
        /// Builds spacing metadata for the given options. If the options hold a custom converter
        /// for MobileLayoutSpacing, TryGetTypeInfoForRuntimeCustomConverter returns type info based
        /// on it and none of the object metadata below is built. Otherwise the type is described as
        /// an object with no parameterless creator: reading collects six values and creates the
        /// instance in one step, and writing uses MobileLayoutSpacingSerializeHandler.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileLayoutSpacing> Create_MobileLayoutSpacing(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Telsaren.Mobile.Layout.MobileLayoutSpacing>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileLayoutSpacing> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Telsaren.Mobile.Layout.MobileLayoutSpacing> objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Telsaren.Mobile.Layout.MobileLayoutSpacing>
                {
                    // ObjectCreator stays null because the six spacing values are assigned in an
                    // object initializer from args[0] to args[5], not set one by one after
                    // construction. Those indexes match the Position values in
                    // MobileLayoutSpacingCtorParamInit. IsDefault is not among them, so it is
                    // never assigned while reading. The attribute provider is the parameterless
                    // instance constructor, found by reflection with an empty type list.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Telsaren.Mobile.Layout.MobileLayoutSpacing  { PaddingTop = (double)args[0], PaddingLeading = (double)args[1], PaddingBottom = (double)args[2], PaddingTrailing = (double)args[3], InterGroupGap = (double)args[4], RowSpacing = (double)args[5] },
                    PropertyMetadataInitializer = _ => MobileLayoutSpacingPropInit(options),
                    ConstructorParameterMetadataInitializer = MobileLayoutSpacingCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, global::System.Array.Empty<global::System.Type>(), null),
                    SerializeHandler = MobileLayoutSpacingSerializeHandler
                };

                // Combines the object description with the options into the final type info.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Telsaren.Mobile.Layout.MobileLayoutSpacing>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            // Runs in both branches, including when a custom converter supplied the type info, so
            // the result always names this context as its resolver.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Builds property metadata for the seven MobileLayoutSpacing members in declared order:
        /// six doubles, then the bool IsDefault. Each getter casts the boxed instance and reads one
        /// property. The six double setters throw InvalidOperationException because the properties
        /// are init-only; their values arrive through the initializer in the creator instead, so
        /// this metadata must not be used to assign them after construction.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] MobileLayoutSpacingPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            // The length of 7 must equal the number of infoN entries stored below. Adding a member
            // means growing this size and filling the new slot.
            global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[7];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<double>
            {
                // A null Converter means the double uses whatever converter the options resolve
                // for double. AttributeProviderFactory finds PaddingTop by reflection, matching on
                // both the name and the double property type.
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing),
                Converter = null,
                Getter = static obj => ((global::Telsaren.Mobile.Layout.MobileLayoutSpacing)obj).PaddingTop,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "PaddingTop",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing).GetProperty("PaddingTop", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(double), global::System.Array.Empty<global::System.Type>(), null),
            };

            // Each CreatePropertyInfo call turns one description into a JsonPropertyInfo bound to
            // the same options, filling slots 0 to 6 in order.
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<double>(options, info0);
            // Same shape as info0 for PaddingLeading; only the getter, the names and the
            // reflection lookup differ.
            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<double>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing),
                Converter = null,
                Getter = static obj => ((global::Telsaren.Mobile.Layout.MobileLayoutSpacing)obj).PaddingLeading,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "PaddingLeading",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing).GetProperty("PaddingLeading", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(double), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<double>(options, info1);
            // info2 to info5 repeat the pattern for PaddingBottom, PaddingTrailing, InterGroupGap
            // and RowSpacing, in that slot order.
            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<double>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing),
                Converter = null,
                Getter = static obj => ((global::Telsaren.Mobile.Layout.MobileLayoutSpacing)obj).PaddingBottom,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "PaddingBottom",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing).GetProperty("PaddingBottom", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(double), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<double>(options, info2);
            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<double>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing),
                Converter = null,
                Getter = static obj => ((global::Telsaren.Mobile.Layout.MobileLayoutSpacing)obj).PaddingTrailing,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "PaddingTrailing",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing).GetProperty("PaddingTrailing", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(double), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<double>(options, info3);
            var info4 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<double>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing),
                Converter = null,
                Getter = static obj => ((global::Telsaren.Mobile.Layout.MobileLayoutSpacing)obj).InterGroupGap,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "InterGroupGap",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing).GetProperty("InterGroupGap", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(double), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<double>(options, info4);
            var info5 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<double>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing),
                Converter = null,
                Getter = static obj => ((global::Telsaren.Mobile.Layout.MobileLayoutSpacing)obj).RowSpacing,
                Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "RowSpacing",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing).GetProperty("RowSpacing", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(double), global::System.Array.Empty<global::System.Type>(), null),
            };

            properties[5] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<double>(options, info5);
            // IsDefault differs from the others: it is a bool with a null Setter and no
            // constructor parameter, so it is read from the object for output and never assigned
            // when JSON is read.
            var info6 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<bool>
            {
                IsProperty = true,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing),
                Converter = null,
                Getter = static obj => ((global::Telsaren.Mobile.Layout.MobileLayoutSpacing)obj).IsDefault,
                Setter = null,
                IgnoreCondition = default,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = default,
                PropertyName = "IsDefault",
                JsonPropertyName = null,
                AttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileLayoutSpacing).GetProperty("IsDefault", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, typeof(bool), global::System.Array.Empty<global::System.Type>(), null),
            };

            // Fills the last slot. The array order matches the order in which
            // MobileLayoutSpacingSerializeHandler writes the members.
            properties[6] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<bool>(options, info6);
            return properties;
        }

        /// <summary>
        /// Writes spacing as a flat object of seven members, or a JSON null for a null value, in
        /// the same order as the property metadata. Doubles go out through WriteNumber, so a
        /// PaddingTop of 8.0 appears as 8 and a RowSpacing of 4.5 as 4.5. IsDefault is written as
        /// true or false from its getter, but reading does not restore it, so after a round trip
        /// its value comes from the MobileLayoutSpacing type itself.
        /// </summary>
        private void MobileLayoutSpacingSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Telsaren.Mobile.Layout.MobileLayoutSpacing? value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            writer.WriteStartObject();
            writer.WriteNumber(PropName_PaddingTop, value.PaddingTop);
            writer.WriteNumber(PropName_PaddingLeading, value.PaddingLeading);
            writer.WriteNumber(PropName_PaddingBottom, value.PaddingBottom);
            writer.WriteNumber(PropName_PaddingTrailing, value.PaddingTrailing);
            writer.WriteNumber(PropName_InterGroupGap, value.InterGroupGap);
            writer.WriteNumber(PropName_RowSpacing, value.RowSpacing);
            writer.WriteBoolean(PropName_IsDefault, value.IsDefault);
            writer.WriteEndObject();
        }

        /// <summary>
        /// Constructor metadata for the six init-only spacing values. IsMemberInitializer marks
        /// them as object-initializer assignments rather than real constructor arguments, and
        /// Position 0 to 5 is the args index each value is stored at. Example: an incoming
        /// InterGroupGap value is stored in args[4] and assigned to InterGroupGap by the creator
        /// lambda.
        /// </summary>
        private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] MobileLayoutSpacingCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
        {
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues { Name = "PaddingTop", ParameterType = typeof(double), Position = 0, IsNullable = false, IsMemberInitializer = true },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues { Name = "PaddingLeading", ParameterType = typeof(double), Position = 1, IsNullable = false, IsMemberInitializer = true },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues { Name = "PaddingBottom", ParameterType = typeof(double), Position = 2, IsNullable = false, IsMemberInitializer = true },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues { Name = "PaddingTrailing", ParameterType = typeof(double), Position = 3, IsNullable = false, IsMemberInitializer = true },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues { Name = "InterGroupGap", ParameterType = typeof(double), Position = 4, IsNullable = false, IsMemberInitializer = true },
            new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues { Name = "RowSpacing", ParameterType = typeof(double), Position = 5, IsNullable = false, IsMemberInitializer = true }
        };

        /// <summary>
        /// Type info for the MobileNavigationNodeKind enum, resolved through Options on first
        /// access and cached in _MobileNavigationNodeKind in the same way as the spacing type info.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileNavigationNodeKind> MobileNavigationNodeKind => _MobileNavigationNodeKind ?? (_MobileNavigationNodeKind = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileNavigationNodeKind>)Options.GetTypeInfo(typeof(global::Telsaren.Mobile.Layout.MobileNavigationNodeKind)));

        /// <summary>
        /// A custom converter in the options takes precedence. Without one, the enum is treated as
        /// a plain value using the converter from JsonMetadataServices.GetEnumConverter, which
        /// reads and writes the enum's underlying integer.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileNavigationNodeKind> Create_MobileNavigationNodeKind(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Telsaren.Mobile.Layout.MobileNavigationNodeKind>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileNavigationNodeKind> jsonTypeInfo))
            {
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::Telsaren.Mobile.Layout.MobileNavigationNodeKind>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.GetEnumConverter<global::Telsaren.Mobile.Layout.MobileNavigationNodeKind>(options));
            }

            // As in the other factories, this context is recorded as the originating resolver
            // whichever branch ran.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// Cached type info for a navigation node, resolved through Options on first access.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileNavigationProjection> MobileNavigationProjection => _MobileNavigationProjection ?? (_MobileNavigationProjection = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileNavigationProjection>)Options.GetTypeInfo(typeof(global::Telsaren.Mobile.Layout.MobileNavigationProjection)));

        /// <summary>
        /// Describes MobileNavigationProjection for the given options unless a custom converter in
        /// them takes over. Instances are always built through the eight-argument constructor when
        /// reading, and MobileNavigationProjectionSerializeHandler handles writing.
        /// </summary>
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileNavigationProjection> Create_MobileNavigationProjection(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Telsaren.Mobile.Layout.MobileNavigationProjection>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Telsaren.Mobile.Layout.MobileNavigationProjection> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Telsaren.Mobile.Layout.MobileNavigationProjection> objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Telsaren.Mobile.Layout.MobileNavigationProjection>
                {
                    // There is no parameterless creator, so reading gathers all eight values
                    // before building the node. The args are cast in constructor order: Guid, node
                    // kind, two strings, nullable Guid, string, nullable Guid, and a list of child
                    // MobileNavigationProjection items, which makes the shape recursive. The cast
                    // indexes must match the positions in the constructor parameter metadata. The
                    // attribute provider is the constructor found by reflection using exactly this
                    // eight-type list.
                    ObjectCreator = null,
                    ObjectWithParameterizedConstructorCreator = static args => new global::Telsaren.Mobile.Layout.MobileNavigationProjection((System.Guid)args[0], (global::Telsaren.Mobile.Layout.MobileNavigationNodeKind)args[1], (string)args[2], (string)args[3], (System.Guid?)args[4], (string)args[5], (System.Guid?)args[6], (System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileNavigationProjection>)args[7]),
                    PropertyMetadataInitializer = _ => MobileNavigationProjectionPropInit(options),
                    ConstructorParameterMetadataInitializer = MobileNavigationProjectionCtorParamInit,
                    ConstructorAttributeProviderFactory = static () => typeof(global::Telsaren.Mobile.Layout.MobileNavigationProjection).GetConstructor(global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic, null, new global::System.Type[] { typeof(global::System.Guid), typeof(global::Telsaren.Mobile.Layout.MobileNavigationNodeKind), typeof(string), typeof(string), typeof(global::System.Guid?), typeof(string), typeof(global::System.Guid?), typeof(global::System.Collections.Generic.IReadOnlyList<global::Telsaren.Mobile.Layout.MobileNavigationProjection>) }, null),
                    SerializeHandler = MobileNavigationProjectionSerializeHandler
                };

                // Builds the final type info from the description above.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Telsaren.Mobile.Layout.MobileNavigationProjection>(options, objectInfo);
                jsonTypeInfo.NumberHandling = default;
            }

            // Ties the result to this context in both branches, as the other factories do.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
