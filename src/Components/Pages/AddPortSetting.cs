namespace SCADAWEB.Components.Pages
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Routing;
    using Microsoft.AspNetCore.Components.Web;
    using Microsoft.AspNetCore.Components.Web.Virtualization;
    using Microsoft.JSInterop;
    using Radzen;
    using Radzen.Blazor;
    using SCADAWEB;
    using SCADAWEB.Components;
    using SCADAWEB.Components.Layout;
    using SCADAWEB.Data;
    using SCADAWEB.Models;
    using SCADAWEB.Models.SCADA;
    using SCADAWEB.Services;

    [Microsoft.AspNetCore.Components.RouteAttribute("/add-port-setting")]
    [Microsoft.AspNetCore.Components.LayoutAttribute(typeof(MainLayout))]
    [Microsoft.AspNetCore.Authorization.AuthorizeAttribute]
    public class AddPortSetting : Microsoft.AspNetCore.Components.ComponentBase
    {
        protected bool errorVisible;
        protected SCADAWEB.Models.SCADASettings.PortSetting portSetting;

        [global::Microsoft.AspNetCore.Components.InjectAttribute] protected IJSRuntime JSRuntime { get; set; } = default!;
        [global::Microsoft.AspNetCore.Components.InjectAttribute] protected NavigationManager NavigationManager { get; set; } = default!;
        [global::Microsoft.AspNetCore.Components.InjectAttribute] protected DialogService DialogService { get; set; } = default!;
        [global::Microsoft.AspNetCore.Components.InjectAttribute] protected TooltipService TooltipService { get; set; } = default!;
        [global::Microsoft.AspNetCore.Components.InjectAttribute] protected ContextMenuService ContextMenuService { get; set; } = default!;
        [global::Microsoft.AspNetCore.Components.InjectAttribute] protected NotificationService NotificationService { get; set; } = default!;
        [global::Microsoft.AspNetCore.Components.InjectAttribute] public SCADASettingsService SCADASettingsService { get; set; } = default!;
        [global::Microsoft.AspNetCore.Components.InjectAttribute] protected SecurityService Security { get; set; } = default!;

        #pragma warning disable 1998
        protected override async Task OnInitializedAsync()
        {
            portSetting = new SCADAWEB.Models.SCADASettings.PortSetting();
        }

        protected async Task FormSubmit()
        {
            try
            {
                await SCADASettingsService.CreatePortSetting(portSetting);
                DialogService.Close(portSetting);
            }
            catch (Exception)
            {
                errorVisible = true;
            }
        }

        protected async Task CancelButtonClick(MouseEventArgs args)
        {
            DialogService.Close(null);
        }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
            __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.AddContent(2, "Add PortSetting");
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(3, "\r\n    ");
            __builder.OpenComponent<Radzen.Blazor.RadzenColumn>(4);
            __builder.AddComponentParameter(5, "SizeMD", (object?)(12));
            __builder.AddAttribute(6, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<Radzen.Blazor.RadzenAlert>(7);
                __builder2.AddComponentParameter(8, "Shade", (object?)(Radzen.Shade.Lighter));
                __builder2.AddComponentParameter(9, "Variant", (object?)(Radzen.Variant.Flat));
                __builder2.AddComponentParameter(10, "Size", (object?)(Radzen.AlertSize.Small));
                __builder2.AddComponentParameter(11, "AlertStyle", (object?)(Radzen.AlertStyle.Danger));
                __builder2.AddComponentParameter(12, "Visible", (object?)(errorVisible));
                __builder2.AddAttribute(13, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.AddContent(14, "Cannot save PortSetting");
                }
                ));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(15, "\r\n        ");
                __builder2.OpenComponent<Radzen.Blazor.RadzenTemplateForm<SCADAWEB.Models.SCADASettings.PortSetting>>(16);
                __builder2.AddComponentParameter(17, "Data", (object?)(portSetting));
                __builder2.AddComponentParameter(18, "Visible", (object?)(portSetting != null));
                __builder2.AddComponentParameter(19, "Submit", (object?)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<SCADAWEB.Models.SCADASettings.PortSetting>(this, FormSubmit)));
                __builder2.AddAttribute(20, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => (__builder3) => {
                    __builder3.OpenComponent<Radzen.Blazor.RadzenStack>(21);
                    __builder3.AddAttribute(22, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<Radzen.Blazor.RadzenFormField>(23);
                        __builder4.AddComponentParameter(24, "Text", "Sim7600 Com Port");
                        __builder4.AddComponentParameter(25, "Variant", (object?)(Radzen.Variant.Text));
                        __builder4.AddAttribute(26, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<Radzen.Blazor.RadzenTextBox>(27);
                            __builder5.AddComponentParameter(28, "Style", "display: block; width: 100%");
                            __builder5.AddComponentParameter(29, "Name", "Sim7600ComPort");
                            __builder5.AddComponentParameter(30, "MaxLength", (object?)((long)50));
                            __builder5.AddComponentParameter(31, "Value", (object?)(portSetting.Sim7600ComPort));
                            __builder5.AddComponentParameter(32, "ValueChanged", (object?)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.EventCallback.Factory.CreateInferred(this, __value => portSetting.Sim7600ComPort = __value, portSetting.Sim7600ComPort))));
                            __builder5.AddComponentParameter(33, "ValueExpression", (object?)((System.Linq.Expressions.Expression<System.Func<string>>)(() => portSetting.Sim7600ComPort)));
                            __builder5.CloseComponent();
                        }
                        ));
                        __builder4.AddAttribute(34, "Helper", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<Radzen.Blazor.RadzenRequiredValidator>(35);
                            __builder5.AddComponentParameter(36, "Component", "Sim7600ComPort");
                            __builder5.AddComponentParameter(37, "Text", "Sim7600ComPort is required");
                            __builder5.CloseComponent();
                        }
                        ));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(38, "\r\n            ");
                        __builder4.OpenComponent<Radzen.Blazor.RadzenFormField>(39);
                        __builder4.AddComponentParameter(40, "Text", "Baud Rate");
                        __builder4.AddComponentParameter(41, "Variant", (object?)(Radzen.Variant.Text));
                        __builder4.AddAttribute(42, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<Radzen.Blazor.RadzenNumeric<int>>(43);
                            __builder5.AddComponentParameter(44, "Style", "display: block; width: 100%");
                            __builder5.AddComponentParameter(45, "Name", "BaudRate");
                            __builder5.AddComponentParameter(46, "Value", (object?)(portSetting.BaudRate));
                            __builder5.AddComponentParameter(47, "ValueChanged", (object?)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Int32>(this, Microsoft.AspNetCore.Components.EventCallback.Factory.CreateInferred(this, __value => portSetting.BaudRate = __value, portSetting.BaudRate))));
                            __builder5.AddComponentParameter(48, "ValueExpression", (object?)((System.Linq.Expressions.Expression<System.Func<int>>)(() => portSetting.BaudRate)));
                            __builder5.CloseComponent();
                        }
                        ));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(49, "\r\n            ");
                        __builder4.OpenComponent<Radzen.Blazor.RadzenRow>(50);
                        __builder4.AddComponentParameter(51, "Style", "margin-bottom: 1rem");
                        __builder4.AddAttribute(52, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<Radzen.Blazor.RadzenColumn>(53);
                            __builder5.AddComponentParameter(54, "SizeMD", (object?)(3));
                            __builder5.AddAttribute(55, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                __builder6.OpenComponent<Radzen.Blazor.RadzenLabel>(56);
                                __builder6.AddComponentParameter(57, "Text", "Sms Enabled");
                                __builder6.AddComponentParameter(58, "Component", "SmsEnabled");
                                __builder6.AddComponentParameter(59, "Style", "width: 100%");
                                __builder6.CloseComponent();
                            }
                            ));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(60, "\r\n                ");
                            __builder5.OpenComponent<Radzen.Blazor.RadzenColumn>(61);
                            __builder5.AddComponentParameter(62, "SizeMD", (object?)(9));
                            __builder5.AddAttribute(63, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                __builder6.OpenComponent<Radzen.Blazor.RadzenCheckBox<bool>>(64);
                                __builder6.AddComponentParameter(65, "Name", "SmsEnabled");
                                __builder6.AddComponentParameter(66, "Value", (object?)(portSetting.SmsEnabled));
                                __builder6.AddComponentParameter(67, "ValueChanged", (object?)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, Microsoft.AspNetCore.Components.EventCallback.Factory.CreateInferred(this, __value => portSetting.SmsEnabled = __value, portSetting.SmsEnabled))));
                                __builder6.AddComponentParameter(68, "ValueExpression", (object?)((System.Linq.Expressions.Expression<System.Func<bool>>)(() => portSetting.SmsEnabled)));
                                __builder6.CloseComponent();
                            }
                            ));
                            __builder5.CloseComponent();
                        }
                        ));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(69, "\r\n            ");
                        __builder4.OpenComponent<Radzen.Blazor.RadzenRow>(70);
                        __builder4.AddComponentParameter(71, "Style", "margin-bottom: 1rem");
                        __builder4.AddAttribute(72, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<Radzen.Blazor.RadzenColumn>(73);
                            __builder5.AddComponentParameter(74, "SizeMD", (object?)(3));
                            __builder5.AddAttribute(75, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                __builder6.OpenComponent<Radzen.Blazor.RadzenLabel>(76);
                                __builder6.AddComponentParameter(77, "Text", "Call Enabled");
                                __builder6.AddComponentParameter(78, "Component", "CallEnabled");
                                __builder6.AddComponentParameter(79, "Style", "width: 100%");
                                __builder6.CloseComponent();
                            }
                            ));
                            __builder5.CloseComponent();
                            __builder5.AddMarkupContent(80, "\r\n                ");
                            __builder5.OpenComponent<Radzen.Blazor.RadzenColumn>(81);
                            __builder5.AddComponentParameter(82, "SizeMD", (object?)(9));
                            __builder5.AddAttribute(83, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder6) => {
                                __builder6.OpenComponent<Radzen.Blazor.RadzenCheckBox<bool>>(84);
                                __builder6.AddComponentParameter(85, "Name", "CallEnabled");
                                __builder6.AddComponentParameter(86, "Value", (object?)(portSetting.CallEnabled));
                                __builder6.AddComponentParameter(87, "ValueChanged", (object?)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.Boolean>(this, Microsoft.AspNetCore.Components.EventCallback.Factory.CreateInferred(this, __value => portSetting.CallEnabled = __value, portSetting.CallEnabled))));
                                __builder6.AddComponentParameter(88, "ValueExpression", (object?)((System.Linq.Expressions.Expression<System.Func<bool>>)(() => portSetting.CallEnabled)));
                                __builder6.CloseComponent();
                            }
                            ));
                            __builder5.CloseComponent();
                        }
                        ));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(89, "\r\n            ");
                        __builder4.OpenComponent<Radzen.Blazor.RadzenFormField>(90);
                        __builder4.AddComponentParameter(91, "Text", "Test Mobile Number");
                        __builder4.AddComponentParameter(92, "Variant", (object?)(Radzen.Variant.Text));
                        __builder4.AddAttribute(93, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<Radzen.Blazor.RadzenTextBox>(94);
                            __builder5.AddComponentParameter(95, "Style", "display: block; width: 100%");
                            __builder5.AddComponentParameter(96, "Name", "TestMobileNumber");
                            __builder5.AddComponentParameter(97, "MaxLength", (object?)((long)20));
                            __builder5.AddComponentParameter(98, "Value", (object?)(portSetting.TestMobileNumber));
                            __builder5.AddComponentParameter(99, "ValueChanged", (object?)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, Microsoft.AspNetCore.Components.EventCallback.Factory.CreateInferred(this, __value => portSetting.TestMobileNumber = __value, portSetting.TestMobileNumber))));
                            __builder5.AddComponentParameter(100, "ValueExpression", (object?)((System.Linq.Expressions.Expression<System.Func<string>>)(() => portSetting.TestMobileNumber)));
                            __builder5.CloseComponent();
                        }
                        ));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(101, "\r\n            ");
                        __builder4.OpenComponent<Radzen.Blazor.RadzenFormField>(102);
                        __builder4.AddComponentParameter(103, "Text", "Modified On");
                        __builder4.AddComponentParameter(104, "Variant", (object?)(Radzen.Variant.Text));
                        __builder4.AddAttribute(105, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder5) => {
                            __builder5.OpenComponent<Radzen.Blazor.RadzenDatePicker<System.DateTime>>(106);
                            __builder5.AddComponentParameter(107, "DateFormat", "dd/MM/yyyy");
                            __builder5.AddComponentParameter(108, "Style", "display: block; width: 100%");
                            __builder5.AddComponentParameter(109, "Name", "ModifiedOn");
                            __builder5.AddComponentParameter(110, "Value", (object?)(portSetting.ModifiedOn));
                            __builder5.AddComponentParameter(111, "ValueChanged", (object?)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.DateTime>(this, Microsoft.AspNetCore.Components.EventCallback.Factory.CreateInferred(this, __value => portSetting.ModifiedOn = __value, portSetting.ModifiedOn))));
                            __builder5.AddComponentParameter(112, "ValueExpression", (object?)((System.Linq.Expressions.Expression<System.Func<System.DateTime>>)(() => portSetting.ModifiedOn)));
                            __builder5.CloseComponent();
                        }
                        ));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(113, "\r\n          ");
                    __builder3.OpenComponent<Radzen.Blazor.RadzenStack>(114);
                    __builder3.AddComponentParameter(115, "Style", "margin-top:1rem;");
                    __builder3.AddComponentParameter(116, "Orientation", (object?)(Radzen.Orientation.Horizontal));
                    __builder3.AddComponentParameter(117, "AlignItems", (object?)(Radzen.AlignItems.Center));
                    __builder3.AddComponentParameter(118, "JustifyContent", (object?)(Radzen.JustifyContent.End));
                    __builder3.AddComponentParameter(119, "Gap", "0.5rem");
                    __builder3.AddAttribute(120, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<Radzen.Blazor.RadzenButton>(121);
                        __builder4.AddComponentParameter(122, "ButtonStyle", (object?)(Radzen.ButtonStyle.Primary));
                        __builder4.AddComponentParameter(123, "ButtonType", (object?)(Radzen.ButtonType.Submit));
                        __builder4.AddComponentParameter(124, "Icon", "save");
                        __builder4.AddComponentParameter(125, "Text", "Save");
                        __builder4.AddComponentParameter(126, "Variant", (object?)(Radzen.Variant.Flat));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(127, "\r\n                    ");
                        __builder4.OpenComponent<Radzen.Blazor.RadzenButton>(128);
                        __builder4.AddComponentParameter(129, "ButtonStyle", (object?)(Radzen.ButtonStyle.Light));
                        __builder4.AddComponentParameter(130, "Text", "Cancel");
                        __builder4.AddComponentParameter(131, "Variant", (object?)(Radzen.Variant.Flat));
                        __builder4.AddComponentParameter(132, "Click", (object?)(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, CancelButtonClick)));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }
        #pragma warning restore 1998
    }
}
