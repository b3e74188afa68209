/*
 * Holds a width plan's revision, minimum touch target, geometry, planned rows and diagnostics as
 * one immutable record.
 */
using System.Runtime.CompilerServices;
namespace Telsaren.Mobile.Layout;
public sealed record MobileStackWidthPlan(long Revision,double MinimumTouchTarget,MobileContentGeometry Geometry,IReadOnlyList<MobilePlannedRow> Rows,IReadOnlyList<MobileLayoutNotice> Diagnostics);
