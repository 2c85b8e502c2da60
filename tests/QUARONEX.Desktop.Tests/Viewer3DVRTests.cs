using System.Drawing;
using System.Windows.Forms;
using QUARONEX.LibGo.Helpers;
using QUARONEX.LibViewer.View3D.Enums;
using QUARONEX.LibViewer.View3D.Forms;
using static Viewer3DMultiUserTests;

/// <summary>
/// VR in the running CyraVel's 3D viewer: the Oculus, SteamVR (OpenVR) and OpenXR runtimes are the stand-ins
/// of stubs/OVR, stubs/Valve.VR and stubs/Silk.NET.OpenXR, which report that no runtime or headset is there.
/// </summary>
[Collection("Viewer")]
public sealed class Viewer3DVRTests(ViewerFixture fixture)
{
    /// <summary>
    /// The user turns the three headset runtimes on in the 3D viewer's graphics settings (EditConfigForm, as
    /// DeviceCreator shows it) and picks each VR mode in the Stereo menu of the 3D viewer's tool bar: each logs
    /// (shows) the runtime's error, the viewer goes back to Stereo Disabled and draws the next frame in its
    /// background colour.
    /// </summary>
    [Fact]
    public void EachVRModeReportsNoHeadsetAndTheViewerGoesOnDrawing()
    {
        string log = Path.Combine(Directory.CreateTempSubdirectory("cv34vr").FullName, "errors.log");
        fixture.Run(() =>
        {
            var session = Open3DViewer(fixture);
            fixture.AnswerDirect3DDialogs = false;
            try
            {
                Ui.WhenShown<EditConfigForm>(settings =>
                {
                    foreach (var name in new[] { "chkOculusRift", "chkSteamVR", "chkOpenXR" })
                        Ui.Find<CheckBox>(settings, name).Checked = true;
                    Ui.Find<Button>(settings, "btnAccept").PerformClick();
                });
                var creator = fixture.Viewer.View3dExtension.DeviceCreator;
                QUARONEX.LibGo.WinForms.GuiHelpers.ShowDialogEx(new EditConfigForm(session.Config, creator.Adapters!, session.Content.UsedAdapter, false, true));
                Ui.Rethrow();
            }
            finally
            {
                fixture.AnswerDirect3DDialogs = true;
            }
            Assert.True(session.Config.SupportsOculusRift && session.Config.SupportsSteamVR && session.Config.SupportsOpenXR);

            var stereo = (ToolStripDropDownButton)Ui.Find<ToolStrip>(session.View3DForm, "toolStrip").Items["toolStripDropDownButton_Stereo"]!;
            var expected = new Dictionary<StereoTechnique, string>
            {
                [StereoTechnique.OculusRift] = "Failed to initialize the Oculus Runtime. Error = Error_Initialize",
                [StereoTechnique.SteamVR] = "Failed to initialize the SteamVR. Error = Init_InstallationNotFound",
                [StereoTechnique.OpenXR] = "OpenXR call failed. Error = ErrorRuntimeUnavailable",
            };
            // channels of 0 and 255 only: the same whether the render target (sRGB) encodes the clear colour or not
            var backgrounds = new Queue<Color>([Color.Lime, Color.Magenta, Color.Blue]);
            foreach (var (technique, message) in expected)
            {
                var background = backgrounds.Dequeue();
                if (File.Exists(log))
                    File.Delete(log);
                using (var errors = new FileLogWriter(log, false, false, false, null, Microsoft.Extensions.Logging.LogLevel.Error))
                {
                    GlobalLog.AddLogger(errors);
                    try { stereo.DropDownItems.Cast<ToolStripItem>().Single(i => (StereoTechnique)i.Tag! == technique).PerformClick(); }
                    finally { GlobalLog.RemoveLogger(errors); }
                }
                Assert.True(File.Exists(log), technique + " logged no error");
                Assert.Contains(message, File.ReadAllText(log));
                Assert.Equal(StereoTechnique.Disabled, session.Prop.StereoTechnique);

                // the next frame: the view cleared in the background colour, in the middle of the render target
                session.Prop.BgColor3DVp = background;
                session.Viewer.RequestRender();
                session.Viewer.Refresh();
                using var context = session.Content.TryGetImmediateContext();
                Assert.NotNull(context);
                using var frame = session.RenderOutput.SaveRenderTargetToBitmap(context.Context);
                var pixel = frame.GetPixel(frame.Width / 2, frame.Height / 2);
                Assert.Equal((background.R, background.G, background.B), (pixel.R, pixel.G, pixel.B));
            }
        });
    }
}
