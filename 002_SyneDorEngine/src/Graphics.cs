using System.Drawing;
using Imaging = System.Drawing.Imaging;

namespace SyneDor.Engine {
	public class Background: BaseImage {
		private Bitmap _Bitmap;
		internal override Image Bitmap => _Bitmap;

		public Background(AssetStream stream) {
			using (stream) {
				_Bitmap = new Bitmap(stream);
			}
		}

		public Background(int width, int height) {
			_Bitmap = new Bitmap(width, height, Imaging.PixelFormat.Format32bppArgb);
		}

		private Background(Bitmap bitmap) {
			_Bitmap = bitmap;
		}

		internal static Background Clone(Background back, int x, int y, int w, int h) {
			return new Background(back._Bitmap.Clone(new Rectangle(x, y, w, h), back._Bitmap.PixelFormat));
		}
	}

	public class Sprite: BaseImage {
		public SpriteSheet SpriteSheet { get; private set; }
		public float CurrentFrame { get; set; }
		internal override Image Bitmap {
			get {
				return SpriteSheet.Bitmaps[Calc.Floor(CurrentFrame) % FrameCount];
			}
		}
		public int FrameCount {
			get {
				return SpriteSheet.FrameCount;
			}
		}
		public string Name { get; private set; }

		public Sprite(string name, SpriteSheet sheet) {
			SpriteSheet = sheet;
			Name = name;
		}

		public override string ToString() {
			return $"Sprite[{Name}:{CurrentFrame}/{FrameCount}]";
		}
	}

	public class SpriteSheet {
		internal Bitmap[] Bitmaps { get; private set; }
		public int Width => Bitmaps[0].Width;
		public int Height => Bitmaps[0].Height;
		public int FrameCount => Bitmaps.Length;
		

		public SpriteSheet(AssetStream stream, int frames = 1) {
			using (stream) {
				using (var bitmap = new Bitmap(stream)) {
					Bitmaps = new Bitmap[frames];
					var w = bitmap.Width / frames;
					for (var i = 0; i < frames; i++) {
						var x = i * w;
						Bitmaps[i] = bitmap.Clone(new Rectangle(x, 0, w, bitmap.Height), bitmap.PixelFormat);
					}
				}
			}
		}
	}
}
