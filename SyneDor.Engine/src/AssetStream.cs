/*
 * Hands out resources embedded in the loaded assemblies as read-only streams. DiscoverAssets fills
 * a shared, case-insensitive table from each name, with '/' turned to '.', to its assembly and
 * real resource name. OpenStream normalises the request the same way, rescans once on a miss, and
 * wraps the resource's stream; reads, seeks and disposal pass through to that inner stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace SyneDor.Engine {
	/// <summary>
	/// A read-only stream over one asset embedded in a loaded assembly. Asset names are matched
	/// without regard to case, with '/' read as '.'.
	/// </summary>
	public class AssetStream: Stream {
		/// <summary>
		/// Null until the first scan. When two resources share a normalised key, the one scanned
		/// later replaces the earlier one.
		/// </summary>
		private static Dictionary<string, KeyValuePair<Assembly, string>> assets;
		private Stream stream;

		public string Name { get; private set; }

		private AssetStream(string name, Stream stream) {
			Name = name;
			this.stream = stream;
		}

		public static void DiscoverAssets() {
			assets = new Dictionary<string, KeyValuePair<Assembly, string>>(StringComparer.OrdinalIgnoreCase);
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()) {
				if (assembly.IsDynamic)
					continue;
				foreach (var name in assembly.GetManifestResourceNames()) {
					assets[name.Replace('/', '.')] = new KeyValuePair<Assembly, string>(assembly, name);
				}
			}
		}

		public static AssetStream OpenStream(string name) {
			name = name.Replace('/', '.');
			// A miss rescans every assembly, which picks up assemblies loaded since the last scan;
			// a name still missing after that throws.
			if (assets == null || !assets.ContainsKey(name)) {
				DiscoverAssets();
			}
			if (!assets.ContainsKey(name)) {
				throw new FileNotFoundException("No embedded asset is named " + name, name);
			}
			var asset = assets[name];
			// The lookup needs the real resource name, while Name keeps the caller's casing with
			// '/' turned to '.'.
			return new AssetStream(name, asset.Key.GetManifestResourceStream(asset.Value));
		}

		public override bool CanRead => true;
		public override bool CanSeek => true;
		public override bool CanWrite => false;
		public override long Length => stream.Length;
		public override long Position { get => stream.Position; set => stream.Position = value; }
		public override void Flush() { }
		public override int Read(byte[] buffer, int offset, int count) => stream.Read(buffer, offset, count);
		public override long Seek(long offset, SeekOrigin origin) => stream.Seek(offset, origin);
		public override void SetLength(long value) => throw new NotSupportedException();
		public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

		protected override void Dispose(bool disposing) {
			if (disposing) {
				stream.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
