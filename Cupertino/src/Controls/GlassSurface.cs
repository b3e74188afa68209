using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;

namespace Cupertino.Controls;

/// <summary>
/// A glass panel behind its child: a drop shadow, a tinted fill and a lit rim whose strength
/// follows the light and Fresnel settings. It draws no backdrop blur or refraction: the blur,
/// refraction, chromatic-aberration and saturation settings are kept for a renderer that has them.
/// </summary>
public class GlassSurface : Decorator
{
    public static readonly StyledProperty<CornerRadius> CornerRadiusProperty = Border.CornerRadiusProperty.AddOwner<GlassSurface>();
    public static readonly StyledProperty<double> BlurRadiusProperty = AvaloniaProperty.Register<GlassSurface, double>(nameof(BlurRadius), 12);
    public static readonly StyledProperty<double> GlassThicknessProperty = AvaloniaProperty.Register<GlassSurface, double>(nameof(GlassThickness), 1);
    public static readonly StyledProperty<double> RefractionStrengthProperty = AvaloniaProperty.Register<GlassSurface, double>(nameof(RefractionStrength));
    public static readonly StyledProperty<double> ChromaticAberrationProperty = AvaloniaProperty.Register<GlassSurface, double>(nameof(ChromaticAberration));
    public static readonly StyledProperty<double> LightIntensityProperty = AvaloniaProperty.Register<GlassSurface, double>(nameof(LightIntensity), 0.2);
    public static readonly StyledProperty<double> FresnelStrengthProperty = AvaloniaProperty.Register<GlassSurface, double>(nameof(FresnelStrength), 0.3);
    public static readonly StyledProperty<double> ShadowOpacityProperty = AvaloniaProperty.Register<GlassSurface, double>(nameof(ShadowOpacity), 0.1);
    public static readonly StyledProperty<double> ShadowBlurProperty = AvaloniaProperty.Register<GlassSurface, double>(nameof(ShadowBlur), 8);
    public static readonly StyledProperty<double> ShadowOffsetProperty = AvaloniaProperty.Register<GlassSurface, double>(nameof(ShadowOffset), 2);
    public static readonly StyledProperty<double> ShadowContactWeightProperty = AvaloniaProperty.Register<GlassSurface, double>(nameof(ShadowContactWeight));
    public static readonly StyledProperty<double> SaturationProperty = AvaloniaProperty.Register<GlassSurface, double>(nameof(Saturation), 1);
    public static readonly StyledProperty<Color> TintProperty = AvaloniaProperty.Register<GlassSurface, Color>(nameof(Tint), Color.FromArgb(0xB3, 0xFF, 0xFF, 0xFF));

    /// <summary>In the light variant, draw the frosted (nearly opaque) fill instead of the clear tint.</summary>
    public static bool UseBlurredFallbackInLight { get; set; }

    static GlassSurface()
    {
        AffectsRender<GlassSurface>(CornerRadiusProperty, GlassThicknessProperty, LightIntensityProperty, FresnelStrengthProperty,
            ShadowOpacityProperty, ShadowBlurProperty, ShadowOffsetProperty, ShadowContactWeightProperty, TintProperty);
    }

    public CornerRadius CornerRadius { get => GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    public double BlurRadius { get => GetValue(BlurRadiusProperty); set => SetValue(BlurRadiusProperty, value); }
    public double GlassThickness { get => GetValue(GlassThicknessProperty); set => SetValue(GlassThicknessProperty, value); }
    public double RefractionStrength { get => GetValue(RefractionStrengthProperty); set => SetValue(RefractionStrengthProperty, value); }
    public double ChromaticAberration { get => GetValue(ChromaticAberrationProperty); set => SetValue(ChromaticAberrationProperty, value); }
    public double LightIntensity { get => GetValue(LightIntensityProperty); set => SetValue(LightIntensityProperty, value); }
    public double FresnelStrength { get => GetValue(FresnelStrengthProperty); set => SetValue(FresnelStrengthProperty, value); }
    public double ShadowOpacity { get => GetValue(ShadowOpacityProperty); set => SetValue(ShadowOpacityProperty, value); }
    public double ShadowBlur { get => GetValue(ShadowBlurProperty); set => SetValue(ShadowBlurProperty, value); }
    public double ShadowOffset { get => GetValue(ShadowOffsetProperty); set => SetValue(ShadowOffsetProperty, value); }
    public double ShadowContactWeight { get => GetValue(ShadowContactWeightProperty); set => SetValue(ShadowContactWeightProperty, value); }
    public double Saturation { get => GetValue(SaturationProperty); set => SetValue(SaturationProperty, value); }
    public Color Tint { get => GetValue(TintProperty); set => SetValue(TintProperty, value); }

    public override void Render(DrawingContext context)
    {
        var shape = new RoundedRect(new Rect(Bounds.Size), CornerRadius);
        // The contact weight moves shadow from the soft drop shadow into a tight one under the edge.
        var soft = ShadowOpacity * (1 - ShadowContactWeight);
        var contact = ShadowOpacity * ShadowContactWeight;
        var shadows = new BoxShadows(
            new BoxShadow { OffsetY = ShadowOffset, Blur = ShadowBlur, Color = Color.FromArgb(Alpha(soft), 0, 0, 0) },
            [new BoxShadow { OffsetY = 0.5, Blur = 1, Color = Color.FromArgb(Alpha(contact), 0, 0, 0) }]);
        var tint = Tint;
        if (UseBlurredFallbackInLight && ActualThemeVariant == ThemeVariant.Light)
            tint = Color.FromArgb(System.Math.Max(tint.A, (byte)0xEB), tint.R, tint.G, tint.B);
        var rim = new LinearGradientBrush
        {
            StartPoint = new RelativePoint(0, 0, RelativeUnit.Relative),
            EndPoint = new RelativePoint(0, 1, RelativeUnit.Relative),
            GradientStops =
            {
                new GradientStop(Color.FromArgb(Alpha(LightIntensity + FresnelStrength * 0.5), 255, 255, 255), 0),
                new GradientStop(Color.FromArgb(Alpha(LightIntensity * FresnelStrength), 255, 255, 255), 1),
            }
        };
        context.DrawRectangle(new ImmutableSolidColorBrush(tint), new Pen(rim, System.Math.Min(GlassThickness, 1.5)), shape, shadows);
    }

    private static byte Alpha(double opacity) => (byte)(System.Math.Clamp(opacity, 0, 1) * 255);
}
