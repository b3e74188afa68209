/*
 * Declares two enums: toolbar placement top or bottom, page title compact or large.
 */
using Telsaren.Compiler;

namespace Telsaren.Mobile.Layout;

public enum MobileToolbarPlacement { Top, Bottom }
public enum MobilePageTitleStyle { Compact, Large }
