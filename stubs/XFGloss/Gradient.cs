// Stand-in for the XFGloss package (not served here): only what BasePage calls. The gradient is
// kept as an attached property of the page; nothing draws it.
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace XFGloss
{
    public class GradientStep
    {
        public GradientStep(Color stepColor, float stepPercentage)
        {
            StepColor = stepColor;
            StepPercentage = stepPercentage;
        }

        public Color StepColor { get; }
        public float StepPercentage { get; }
    }

    public class GradientStepCollection : Collection<GradientStep>
    {
    }

    public class Gradient
    {
        public int Rotation { get; set; }
        public GradientStepCollection Steps { get; set; } = new GradientStepCollection();
    }

    public static class ContentPageGloss
    {
        public static readonly BindableProperty BackgroundGradientProperty =
            BindableProperty.CreateAttached("BackgroundGradient", typeof(Gradient), typeof(ContentPageGloss), null);

        public static Gradient GetBackgroundGradient(BindableObject bindable) => (Gradient)bindable.GetValue(BackgroundGradientProperty);

        public static void SetBackgroundGradient(BindableObject bindable, Gradient value) => bindable.SetValue(BackgroundGradientProperty, value);
    }
}
