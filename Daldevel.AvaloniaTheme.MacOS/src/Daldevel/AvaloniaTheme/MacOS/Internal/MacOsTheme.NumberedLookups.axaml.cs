/*
 * Resolves theme brushes by name, one method per use site. Each public static method in the nested
 * builder class wraps the caller's service provider with CreateContext, fills a new static
 * resource lookup with one fixed key string and returns whatever that lookup provides. The 82
 * methods, ending in 1189 through 1270, share the same four-step body and differ only in the key.
 * No field or other state links them, so they can be called in any order and any number of times.
 * Many keys repeat across methods: the plain transparent brush is resolved by sixteen of them and
 * the alt base-high highlight by eight.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Styling;
using Avalonia.Markup.Xaml.MarkupExtensions;
using System;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Controls.Metadata;
using CompiledAvaloniaXaml;
namespace Daldevel.AvaloniaTheme.MacOS.Internal;
internal partial class MacOsTheme : Styles
{
private partial class XamlResourceBuilders
{
	/// <summary>
	/// Each method resolves one named brush for a single use site, so several methods share a key,
	/// such as SystemControlTransparentBrush here and in the others up to 1260. Changing a key in
	/// one method changes only that use site, not every user of the brush.
	/// </summary>
	public static object ResolveTransparentBrush1189(IServiceProvider serviceProvider)
	{
		// The lookup is built from the caller's service provider, so where it is used decides
		// which resource dictionaries are searched first.
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		// A fresh extension is made on each call, so no lookup state is shared between use sites
		// or calls.
		StaticResourceExtension obj = new StaticResourceExtension();
		// The key is matched by exact, case-sensitive string, so it must equal the name under
		// which the palette defines the brush. A typo resolves nothing rather than falling back to
		// another brush.
		obj.ResourceKey = "SystemControlTransparentBrush";
		// A static lookup returns whatever the key holds when the value is provided and does not
		// follow later changes. Swapping theme resources at run time will not update a value
		// resolved here, unlike a dynamic resource.
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This list-accent low brush is also resolved by the method ending in 1205, and both must keep
	/// the same key so the two use sites match.
	/// </summary>
	public static object ResolveHighlightListAccentLowBrush1190(IServiceProvider serviceProvider)
	{
		// Only the provider passed into this call is used. Nothing is stored on the class, so two
		// calls with different providers never see each other's context.
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		// The key has to be assigned before ProvideValue runs. An extension with no key set at
		// that point has nothing to look up, and assigning one afterwards cannot change a value
		// that has already been returned.
		obj.ResourceKey = "SystemControlHighlightListAccentLowBrush";
		// ProvideValue receives the wrapped context rather than the raw serviceProvider, so the
		// lookup works through whatever CreateContext builds around the caller's provider.
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// Accent high and medium are separate keys. Keep them distinct so the strong and middle accent
	/// shades stay different.
	/// </summary>
	public static object ResolveHighlightListAccentHighBrush1191(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightListAccentHighBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The medium list-accent key falls between the low key of 1190 and 1205 and the high key of
	/// 1191. It is resolved only here, so editing this string changes a single use site.
	/// </summary>
	public static object ResolveHighlightListAccentMediumBrush1192(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightListAccentMediumBrush";
		// The method returns object and never checks the result's type. Whatever the key holds is
		// handed back as is, and the consumer decides how to apply it.
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This method starts a run of eight plain transparent lookups, 1193 through 1200. Their bodies
	/// are the same, so the number in the name is the only thing that separates one use site from
	/// another.
	/// </summary>
	public static object ResolveTransparentBrush1193(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlTransparentBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// Example: changing this key string to another brush name would change only the site that
	/// calls the method ending in 1194, while 1193 and 1195 keep resolving the plain transparent
	/// brush.
	/// </summary>
	public static object ResolveTransparentBrush1194(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlTransparentBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This is the third method in the transparent run. It builds its own context and extension and
	/// does not reuse the objects made by 1193 or 1194.
	/// </summary>
	public static object ResolveTransparentBrush1195(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlTransparentBrush";
		return obj.ProvideValue(context);
	}

	public static object ResolveTransparentBrush1196(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlTransparentBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This is the fifth transparent lookup in the run, and it is the same as its neighbours apart
	/// from the number in its name.
	/// </summary>
	public static object ResolveTransparentBrush1197(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlTransparentBrush";
		return obj.ProvideValue(context);
	}

	public static object ResolveTransparentBrush1198(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlTransparentBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// Each transparent method repeats the key as its own literal. A misspelling in one copy
	/// affects only that method's use site.
	/// </summary>
	public static object ResolveTransparentBrush1199(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlTransparentBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The method ending in 1200 closes the run of eight transparent lookups, and the keys move to
	/// background brushes after it.
	/// </summary>
	public static object ResolveTransparentBrush1200(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlTransparentBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The same alt medium-low background key is used again by the method ending in 1246.
	/// </summary>
	public static object ResolveBackgroundAltMediumLowBrush1201(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlBackgroundAltMediumLowBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The page background alt medium key is resolved only here. It is a separate key from
	/// SystemControlBackgroundAltMediumBrush in 1247, even though the two names differ only by the
	/// page part.
	/// </summary>
	public static object ResolvePageBackgroundAltMediumBrush1202(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlPageBackgroundAltMediumBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The list-medium background key is used only here. It is a different key from the list-medium
	/// highlight that 1226 resolves.
	/// </summary>
	public static object ResolveBackgroundListMediumBrush1203(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlBackgroundListMediumBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The base-low background key is shared with the method ending in 1248.
	/// </summary>
	public static object ResolveBackgroundBaseLowBrush1204(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlBackgroundBaseLowBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This is the second lookup of the list-accent low key. Nothing shared ties it to 1190, so the
	/// two literal strings must be kept equal by hand.
	/// </summary>
	public static object ResolveHighlightListAccentLowBrush1205(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightListAccentLowBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This key is the highlight transparent brush, which is a different key from the plain
	/// SystemControlTransparentBrush used elsewhere, even though both names mention transparency.
	/// </summary>
	public static object ResolveHighlightTransparentBrush1206(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightTransparentBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The highlight base medium-low key appears only in this method. It is a different key from
	/// the disabled base medium-low key resolved next, in 1209.
	/// </summary>
	public static object ResolveHighlightBaseMediumLowBrush1207(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightBaseMediumLowBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The base-high foreground key is resolved by several methods: 1208, 1228, 1243, 1244 and
	/// 1267. Renaming the key means changing each of them.
	/// </summary>
	public static object ResolveForegroundBaseHighBrush1208(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlForegroundBaseHighBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The disabled medium-low key repeats in 1219, 1231, 1236 and 1240.
	/// </summary>
	public static object ResolveDisabledBaseMediumLowBrush1209(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlDisabledBaseMediumLowBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The alt base-high highlight key is the most repeated highlight key here: 1210, 1211, 1213,
	/// 1229, 1230, 1233, 1234 and 1235.
	/// </summary>
	public static object ResolveHighlightAltBaseHighBrush1210(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightAltBaseHighBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This method directly follows 1210 with the same alt base-high key. It is the second of the
	/// eight methods that resolve that key.
	/// </summary>
	public static object ResolveHighlightAltBaseHighBrush1211(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightAltBaseHighBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The page-text keys form a separate family from the control foreground keys, so the two are
	/// not interchangeable.
	/// </summary>
	public static object ResolvePageTextBaseHighBrush1212(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlPageTextBaseHighBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This alt base-high lookup comes after the page-text lookup in 1212, which splits the first
	/// three uses of the key into two groups.
	/// </summary>
	public static object ResolveHighlightAltBaseHighBrush1213(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightAltBaseHighBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The foreground base medium key is resolved here and again in 1237 and 1264. Each of the
	/// three methods holds its own copy of the string.
	/// </summary>
	public static object ResolveForegroundBaseMediumBrush1214(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlForegroundBaseMediumBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The highlight base medium-high key is shared with the method ending in 1265. Keep the two
	/// strings equal if both use sites should match.
	/// </summary>
	public static object ResolveHighlightBaseMediumHighBrush1215(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightBaseMediumHighBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The plain highlight base medium key appears only here. The alt base medium highlight in 1238
	/// and 1239 is a different key.
	/// </summary>
	public static object ResolveHighlightBaseMediumBrush1216(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightBaseMediumBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The disabled base-low key is shared with the method ending in 1250.
	/// </summary>
	public static object ResolveDisabledBaseLowBrush1217(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlDisabledBaseLowBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The foreground base medium-high key is resolved here and in 1232 and 1266, which gives three
	/// separate literal copies.
	/// </summary>
	public static object ResolveForegroundBaseMediumHighBrush1218(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlForegroundBaseMediumHighBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This is the second of the five disabled base medium-low lookups, and its body matches 1209
	/// line for line.
	/// </summary>
	public static object ResolveDisabledBaseMediumLowBrush1219(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlDisabledBaseMediumLowBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This key is resolved twice, here and in the method ending in 1221.
	/// </summary>
	public static object ResolveHighlightAltBaseMediumHighBrush1220(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightAltBaseMediumHighBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This method repeats the alt base medium-high key of 1220. Renaming the key in only one of
	/// the two makes their use sites resolve different brushes.
	/// </summary>
	public static object ResolveHighlightAltBaseMediumHighBrush1221(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightAltBaseMediumHighBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// Transient background and border keys come as a pair three times: 1222 with 1223, 1241 with
	/// 1242, and 1269 with 1270. Keeping each pair together keeps a background matched with its
	/// border.
	/// </summary>
	public static object ResolveTransientBackgroundBrush1222(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlTransientBackgroundBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This is the border half of the first transient pair. For example, changing the key in 1222
	/// alone would leave this method still resolving the transient border brush.
	/// </summary>
	public static object ResolveTransientBorderBrush1223(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlTransientBorderBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This plain transparent lookup stands alone between the transient pair and the list
	/// highlights, away from the run at 1193 to 1200.
	/// </summary>
	public static object ResolveTransparentBrush1224(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlTransparentBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The list-low and list-medium highlights carry no accent in their names, which sets them
	/// apart from the list-accent keys above.
	/// </summary>
	public static object ResolveHighlightListLowBrush1225(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightListLowBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The list-medium highlight key is used only here. SystemControlBackgroundListMediumBrush in
	/// 1203 is a separate key, so the two cannot be swapped.
	/// </summary>
	public static object ResolveHighlightListMediumBrush1226(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightListMediumBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This is another single transparent lookup. Its result is produced on its own call and is not
	/// taken from any earlier method.
	/// </summary>
	public static object ResolveTransparentBrush1227(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlTransparentBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This is the second foreground base-high site. It follows the transparent lookup in 1227 and
	/// comes before another alt base-high pair.
	/// </summary>
	public static object ResolveForegroundBaseHighBrush1228(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlForegroundBaseHighBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The methods ending in 1229 and 1230 form a back-to-back pair on the alt base-high key, the
	/// fourth and fifth of its eight uses.
	/// </summary>
	public static object ResolveHighlightAltBaseHighBrush1229(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightAltBaseHighBrush";
		return obj.ProvideValue(context);
	}

	public static object ResolveHighlightAltBaseHighBrush1230(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightAltBaseHighBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This is the third disabled base medium-low site. It comes right before a foreground base
	/// medium-high lookup, as the one in 1219 does with an alt highlight.
	/// </summary>
	public static object ResolveDisabledBaseMediumLowBrush1231(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlDisabledBaseMediumLowBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This is the second of the three foreground base medium-high sites. The methods ending in
	/// 1218 and 1266 hold the other two copies.
	/// </summary>
	public static object ResolveForegroundBaseMediumHighBrush1232(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlForegroundBaseMediumHighBrush";
		return obj.ProvideValue(context);
	}

	public static object ResolveHighlightAltBaseHighBrush1233(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightAltBaseHighBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The methods ending in 1233, 1234 and 1235 make the longest back-to-back run of the alt
	/// base-high key. Each of them still does its own lookup.
	/// </summary>
	public static object ResolveHighlightAltBaseHighBrush1234(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightAltBaseHighBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This is the eighth and last alt base-high lookup in the set.
	/// </summary>
	public static object ResolveHighlightAltBaseHighBrush1235(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightAltBaseHighBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This is the fourth disabled base medium-low site. It sits next to another foreground base
	/// medium lookup, just as the one in 1219 follows the base medium-high lookup in 1218.
	/// </summary>
	public static object ResolveDisabledBaseMediumLowBrush1236(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlDisabledBaseMediumLowBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This is the second of the three foreground base medium sites, which are 1214, 1237 and 1264.
	/// </summary>
	public static object ResolveForegroundBaseMediumBrush1237(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlForegroundBaseMediumBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The alt base-medium highlight key is resolved by 1238 and 1239.
	/// </summary>
	public static object ResolveHighlightAltBaseMediumBrush1238(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightAltBaseMediumBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This method repeats the key of 1238 exactly. Because the lookup is static, each of the two
	/// sites keeps the value it received when it was resolved.
	/// </summary>
	public static object ResolveHighlightAltBaseMediumBrush1239(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightAltBaseMediumBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This is the fifth and last disabled base medium-low site in the set.
	/// </summary>
	public static object ResolveDisabledBaseMediumLowBrush1240(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlDisabledBaseMediumLowBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This method starts the second transient background and border pair. It matches 1222 apart
	/// from the number in its name.
	/// </summary>
	public static object ResolveTransientBackgroundBrush1241(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlTransientBackgroundBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This is the border half of the second transient pair, paired with the background lookup just
	/// above it.
	/// </summary>
	public static object ResolveTransientBorderBrush1242(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlTransientBorderBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The methods ending in 1243 and 1244 resolve the foreground base-high key back to back, as
	/// its third and fourth uses.
	/// </summary>
	public static object ResolveForegroundBaseHighBrush1243(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlForegroundBaseHighBrush";
		return obj.ProvideValue(context);
	}

	public static object ResolveForegroundBaseHighBrush1244(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlForegroundBaseHighBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The chrome-disabled-low key repeats in the method ending in 1253.
	/// </summary>
	public static object ResolveDisabledChromeDisabledLowBrush1245(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlDisabledChromeDisabledLowBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This is the second use of the alt medium-low background key, mirroring 1201. The two literal
	/// strings must stay identical for the sites to match.
	/// </summary>
	public static object ResolveBackgroundAltMediumLowBrush1246(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlBackgroundAltMediumLowBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The alt medium background key has no page part in its name, so it differs from the key in
	/// 1202 and resolves a different entry.
	/// </summary>
	public static object ResolveBackgroundAltMediumBrush1247(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlBackgroundAltMediumBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This repeats the base-low background key of 1204. Only the exact string links the two
	/// methods.
	/// </summary>
	public static object ResolveBackgroundBaseLowBrush1248(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlBackgroundBaseLowBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The highlight accent key is used by 1249, 1254, 1257 and 1261.
	/// </summary>
	public static object ResolveHighlightAccentBrush1249(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightAccentBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This is the second use of the disabled base-low key, matching the method ending in 1217.
	/// </summary>
	public static object ResolveDisabledBaseLowBrush1250(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlDisabledBaseLowBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This key is resolved twice, here and in the method ending in 1252.
	/// </summary>
	public static object ResolvePageTextBaseMediumBrush1251(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlPageTextBaseMediumBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This method repeats the page-text base medium key of 1251. The page-text family is kept
	/// apart from the foreground base medium key in 1237.
	/// </summary>
	public static object ResolvePageTextBaseMediumBrush1252(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlPageTextBaseMediumBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This is the second use of the chrome-disabled-low key, matching 1245 string for string.
	/// </summary>
	public static object ResolveDisabledChromeDisabledLowBrush1253(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlDisabledChromeDisabledLowBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This is the second of the four highlight accent sites. It has its own static lookup, so it
	/// keeps its value even if another site is resolved later.
	/// </summary>
	public static object ResolveHighlightAccentBrush1254(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightAccentBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The methods ending in 1255 and 1256 make a short pair of plain transparent lookups between
	/// two highlight accent sites.
	/// </summary>
	public static object ResolveTransparentBrush1255(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlTransparentBrush";
		return obj.ProvideValue(context);
	}

	public static object ResolveTransparentBrush1256(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlTransparentBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This is the third highlight accent site. Each of the four holds a separate literal copy of
	/// the key.
	/// </summary>
	public static object ResolveHighlightAccentBrush1257(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightAccentBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The methods ending in 1258, 1259 and 1260 are the last three plain transparent lookups,
	/// which brings the key to sixteen uses in all.
	/// </summary>
	public static object ResolveTransparentBrush1258(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlTransparentBrush";
		return obj.ProvideValue(context);
	}

	public static object ResolveTransparentBrush1259(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlTransparentBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This is the final transparent method, the end point named by the summary on 1189.
	/// </summary>
	public static object ResolveTransparentBrush1260(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlTransparentBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This is the fourth and last highlight accent site.
	/// </summary>
	public static object ResolveHighlightAccentBrush1261(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightAccentBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This is the only use of the chrome-white highlight key in this set.
	/// </summary>
	public static object ResolveHighlightAltChromeWhiteBrush1262(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightAltChromeWhiteBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The alt-high background key is used only here, apart from the alt medium and alt medium-low
	/// background keys.
	/// </summary>
	public static object ResolveBackgroundAltHighBrush1263(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlBackgroundAltHighBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This is the third and last foreground base medium site.
	/// </summary>
	public static object ResolveForegroundBaseMediumBrush1264(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlForegroundBaseMediumBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This is the second use of the highlight base medium-high key, matching the method ending in
	/// 1215.
	/// </summary>
	public static object ResolveHighlightBaseMediumHighBrush1265(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlHighlightBaseMediumHighBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This is the third and last foreground base medium-high site.
	/// </summary>
	public static object ResolveForegroundBaseMediumHighBrush1266(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlForegroundBaseMediumHighBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This is the fifth and last foreground base-high site.
	/// </summary>
	public static object ResolveForegroundBaseHighBrush1267(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlForegroundBaseHighBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// The foreground base medium-low key appears only here, next to the medium and medium-high
	/// foreground keys used elsewhere.
	/// </summary>
	public static object ResolveForegroundBaseMediumLowBrush1268(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlForegroundBaseMediumLowBrush";
		return obj.ProvideValue(context);
	}

	/// <summary>
	/// This method opens the third transient pair, the last two methods in the set.
	/// </summary>
	public static object ResolveTransientBackgroundBrush1269(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		obj.ResourceKey = "SystemControlTransientBackgroundBrush";
		return obj.ProvideValue(context);
	}

	public static object ResolveTransientBorderBrush1270(IServiceProvider serviceProvider)
	{
		XamlIlContext.Context<MacOsTheme> context = CreateContext(serviceProvider);
		StaticResourceExtension obj = new StaticResourceExtension();
		// This is the last method in the set. Its border key matches those in 1223 and 1242, so
		// all three transient borders resolve the same entry as long as the strings stay equal.
		obj.ResourceKey = "SystemControlTransientBorderBrush";
		return obj.ProvideValue(context);
	}
}
}
