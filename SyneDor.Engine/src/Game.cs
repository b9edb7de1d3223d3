/*
 * Runs the game on the calling thread with no Application.Run. Begin enters the first scene and
 * opens a borderless, maximized window, then audio, assets and gamepads are set up. A loop then
 * polls an IntervalAction until the window is closed. Each 33 ms tick pumps window messages,
 * updates audio and gamepads, runs the scene once per elapsed interval, advances Time and asks for
 * a repaint. The repaint reaches draw through GraphicForm.OnPaint, which clears isRendering so the
 * tick can return. IsGameActive is static, so a second Begin throws while a game runs.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;

namespace SyneDor.Engine {
	public class Game {
		private static bool IsGameActive = false;
		private GraphicForm Window;
		internal IntervalAction UpdateInterval;
		/// <summary>
		/// Set before each repaint request and cleared by draw; volatile because the tick spins on
		/// it.
		/// </summary>
		private volatile bool isRendering = false;
		private int screenX;
		private int screenY;

		/// <summary>
		/// Counts milliseconds, not seconds: each tick adds delta times the interval converted to
		/// whole milliseconds, so delta 2 adds 66.
		/// </summary>
		public static float Time { get; private set; } = 0.0f;

		public Game(int width, int height) {
			screenX = width;
			screenY = height;
		}

		public void Begin(Scene scene) {
			if (IsGameActive) {
				throw new InvalidOperationException("Unable to run two games at the same time.");
			}
			Scene.GotoScene(scene);
			executeMainThread();
		}

		private void executeMainThread() {
			Window = new GraphicForm(screenX, screenY, draw);
			IsGameActive = true;
			// Answering Yes clears IsGameActive, so the loop below ends and the window is
			// disposed; No cancels the close.
			Window.FormClosing += (o, e) => {
				if (MessageBox.Show("You are about to close the game window.\nAre you sure?", "Closing Application", MessageBoxButtons.YesNo) == DialogResult.Yes) {
					IsGameActive = false;
				} else {
					e.Cancel = true;
					Window.Activate();
				}
			};

			AudioSystem.SetupAudioSystem();
			AssetStream.DiscoverAssets();
			Gamepad.DetectGamepads();

			UpdateInterval = new IntervalAction(33, TimeUnit.Millisecond, delta => {
				// With no message loop running, this call is what delivers paint and close events,
				// so the active flag is checked right after it.
				Application.DoEvents();
				if (!IsGameActive)
					return;
				AudioSystem.InternalUpdate();
				Gamepad.InternalUpdate();
				// The scene is updated once per whole interval that passed, so a late tick
				// covering 70 ms gives delta 2 and two updates.
				for (int i = 0; i < delta; i++) {
					if (Scene.CurrentScene != null) {
						Scene.CurrentScene.Update();
						Scene.CurrentScene.InternalUpdate();
					}
				}
				Time += delta * Engine.Time.Convert(UpdateInterval.Interval, TimeUnit.Nanosecond, TimeUnit.Millisecond);
				// Drawing is skipped while the window is hidden or minimized, but updates keep
				// running.
				if (!isRendering && Window.Visible && Window.WindowState != FormWindowState.Minimized) {
					isRendering = true;
					Window.Invalidate(Window.ClientRectangle);
					Window.Update();
				}
				while (isRendering)
					;
			});

			while (IsGameActive) {
				Scene.SwitchScene();
				UpdateInterval.Update();
			}

			Window.Visible = false;
			Window.Dispose();
		}

		private void draw() {
			if (Scene.CurrentScene != null) {
				Scene.CurrentScene.Draw();
				Scene.CurrentScene.InternalDraw();
			}
			isRendering = false;
		}
	}

	public abstract class GameObject {
		protected internal abstract void OnStart();
		protected internal abstract void OnStop();
		protected internal abstract void Update();
		protected internal abstract void Draw();
	}

	/// <summary>
	/// Keeps the Visual Studio designer from opening this form as a design surface.
	/// </summary>
	[DesignerCategory("code")]
	internal class GraphicForm:Form {
		internal readonly Action DrawDelegate;
		internal BaseImage BackBuffer;
		private bool first = true;

		public GraphicForm(int width, int height, Action drawDelegate) {
			DrawDelegate = drawDelegate;
			ClientSize = new System.Drawing.Size(width, height);
			BackBuffer = new Background(width, height);
			Graphics.Screen = BackBuffer;

			AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			WindowState = System.Windows.Forms.FormWindowState.Maximized;
			Visible = true;
		}

		protected override void OnResize(EventArgs e) {
			base.OnResize(e);
			// Nothing
		}

		/// <summary>
		/// Left empty so the form is never erased between frames, which avoids flicker.
		/// </summary>
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e) {
			// Nothing
		}

		protected override void OnPaint(PaintEventArgs e) {
			Graphics.SetTarget(BackBuffer);
			DrawDelegate();

			e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
			e.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
			e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.None;
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
			e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
			// Scales the buffer to the screen width and centres it vertically: a 640x360 buffer on
			// a 1920x1200 screen gives ratio 1/3, height 1080 and yOff 60.
			var screenInfo = Screen.FromControl(this);
			float screenWidth = screenInfo.Bounds.Width;
			float xRatio = BackBuffer.Width / screenWidth;
			float newH = BackBuffer.Height / xRatio;
			float yOff = (Height - newH) / 2.0f;

			// Only the first paint clears to black; later paints leave the bars above and below
			// the image as they were.
			if (first) {
				e.Graphics.Clear(System.Drawing.Color.Black);
				first = false;
			}

			e.Graphics.DrawImage(BackBuffer.Bitmap, 0, yOff, Width, newH);
		}
	}
}
