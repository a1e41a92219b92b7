/*
 * Shows a live camera barcode reader under a translucent 200-unit square visor. The torch is bound
 * to IsFlashLightOn, and BarcodesDetected events go to the view model's BarcodesDetectedCommand.
 * The constructor needs the layout built before it sets reader options.
 */
using System.Diagnostics.CodeAnalysis;
using ZXing.Net.Maui.Controls;
using renvaZa.Scanner.MobileApp.ViewModels.ScanView;
using ZXing.Net.Maui;
namespace renvaZa.Scanner.MobileApp.Views;
[global::Microsoft.Maui.Controls.Xaml.XamlFilePath("Views\\ScanView\\CameraScanView.xaml")]
public class CameraScanView : global::Microsoft.Maui.Controls.ContentView
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
    private global::ZXing.Net.Maui.Controls.CameraBarcodeReaderView cameraBarcodeReaderView;

    public CameraScanView(CameraScanViewModel viewModel)
    {
        BindingContext = viewModel;
        InitializeComponent();
        // This must follow InitializeComponent, which assigns cameraBarcodeReaderView. Each
        // detection reports one barcode, in the formats the view model picks.
        cameraBarcodeReaderView.Options = new BarcodeReaderOptions
        {
            Formats = viewModel.PreferencesToBarcodeFormat(),
            Multiple = false,
            AutoRotate = true
        };
        // Gives the view model direct access to the reader.
        viewModel.CameraView = cameraBarcodeReaderView;
    }    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
    [global::System.Diagnostics.CodeAnalysis.MemberNotNullAttribute("cameraBarcodeReaderView")]
    private void InitializeComponent()
    {
        global::Microsoft.Maui.Controls.Xaml.BindingExtension __BindingExtension_1 = new global::Microsoft.Maui.Controls.Xaml.BindingExtension();
        global::Microsoft.Maui.Controls.Xaml.BindingExtension __BindingExtension_2 = new global::Microsoft.Maui.Controls.Xaml.BindingExtension();
        global::CommunityToolkit.Maui.Behaviors.EventToCommandBehavior<global::ZXing.Net.Maui.BarcodeDetectionEventArgs> __EventToCommandBehavior_1 = new global::CommunityToolkit.Maui.Behaviors.EventToCommandBehavior<global::ZXing.Net.Maui.BarcodeDetectionEventArgs>();
        global::ZXing.Net.Maui.Controls.CameraBarcodeReaderView __ZXingNetMauiControlsCameraBarcodeReaderView_1 = new global::ZXing.Net.Maui.Controls.CameraBarcodeReaderView();
        global::renvaZa.Scanner.MobileApp.Controls.BarcodeVisorView __renvaZaScannerMobileAppControlsBarcodeVisorView_1 = new global::renvaZa.Scanner.MobileApp.Controls.BarcodeVisorView();
        global::Microsoft.Maui.Controls.Grid __MauiGrid_1 = new global::Microsoft.Maui.Controls.Grid();
        global::Microsoft.Maui.Controls.Internals.INameScope __nameScope = global::Microsoft.Maui.Controls.Internals.NameScope.GetNameScope(this) ?? new global::Microsoft.Maui.Controls.Internals.NameScope();
        global::Microsoft.Maui.Controls.Internals.NameScope.SetNameScope(this, __nameScope);
        __nameScope.RegisterName("cameraBarcodeReaderView", __ZXingNetMauiControlsCameraBarcodeReaderView_1);
        if (__ZXingNetMauiControlsCameraBarcodeReaderView_1.StyleId is null)
            __ZXingNetMauiControlsCameraBarcodeReaderView_1.StyleId = "cameraBarcodeReaderView";
        cameraBarcodeReaderView = __ZXingNetMauiControlsCameraBarcodeReaderView_1;
        __MauiGrid_1.SetValue(global::Microsoft.Maui.Controls.Grid.RowDefinitionsProperty, new global::Microsoft.Maui.Controls.RowDefinitionCollection
{
new global::Microsoft.Maui.Controls.RowDefinition
{
Height = global::Microsoft.Maui.GridLength.Star
}
,
new global::Microsoft.Maui.Controls.RowDefinition
{
Height = global::Microsoft.Maui.GridLength.Auto
}
});
        __ZXingNetMauiControlsCameraBarcodeReaderView_1.SetValue(global::Microsoft.Maui.Controls.Grid.RowSpanProperty, 2);
        __ZXingNetMauiControlsCameraBarcodeReaderView_1.SetValue(global::ZXing.Net.Maui.Controls.CameraBarcodeReaderView.IsDetectingProperty, true);
        __BindingExtension_1.Path = "IsFlashLightOn";
        global::Microsoft.Maui.Controls.BindingBase __BindingBase_1 = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension<global::Microsoft.Maui.Controls.BindingBase>)__BindingExtension_1).ProvideValue(null);
        __ZXingNetMauiControlsCameraBarcodeReaderView_1.SetBinding(global::ZXing.Net.Maui.Controls.CameraBarcodeReaderView.IsTorchOnProperty, __BindingBase_1);
        __BindingExtension_2.Path = "BarcodesDetectedCommand";
        global::Microsoft.Maui.Controls.BindingBase __BindingBase_2 = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension<global::Microsoft.Maui.Controls.BindingBase>)__BindingExtension_2).ProvideValue(null);
        __EventToCommandBehavior_1.SetBinding(global::CommunityToolkit.Maui.Behaviors.EventToCommandBehavior.CommandProperty, __BindingBase_2);
        __EventToCommandBehavior_1.SetValue(global::CommunityToolkit.Maui.Behaviors.EventToCommandBehavior.EventNameProperty, "BarcodesDetected");
        ((global::System.Collections.Generic.ICollection<global::Microsoft.Maui.Controls.Behavior>)(__ZXingNetMauiControlsCameraBarcodeReaderView_1.GetValue(global::Microsoft.Maui.Controls.VisualElement.BehaviorsProperty))).Add(__EventToCommandBehavior_1);        __MauiGrid_1.Add(__ZXingNetMauiControlsCameraBarcodeReaderView_1);
        __renvaZaScannerMobileAppControlsBarcodeVisorView_1.SetValue(global::Microsoft.Maui.Controls.Grid.RowSpanProperty, 2);
        __renvaZaScannerMobileAppControlsBarcodeVisorView_1.SetValue(global::Microsoft.Maui.Controls.VisualElement.OpacityProperty, 0.33);
        __renvaZaScannerMobileAppControlsBarcodeVisorView_1.SetValue(global::renvaZa.Scanner.MobileApp.Controls.BarcodeVisorView.SquareSizeProperty, 200);
        __MauiGrid_1.Add(__renvaZaScannerMobileAppControlsBarcodeVisorView_1);        SetValue(global::Microsoft.Maui.Controls.ContentView.ContentProperty, __MauiGrid_1);
    }
}
