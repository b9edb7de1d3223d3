/*
 * Holds the game objects of one screen, plus the static record of which scene is current. Add and
 * Remove call OnStart or OnStop at once but only queue the object. InternalUpdate applies the
 * additions, then the removals, before updating every object, so a mid-turn change shows in
 * Objects and Find from the next turn. GotoScene likewise only records the next scene; SwitchScene
 * stops the current scene and then starts that one.
 */
using System.Collections.Generic;

namespace SyneDor.Engine {
	public abstract class Scene {
		internal List<GameObject> Objects = new List<GameObject>();
		private List<GameObject> removeObjects = new List<GameObject>();
		private List<GameObject> addObjects = new List<GameObject>();

		private static Scene gotoScene;
		public static Scene CurrentScene { get; private set; } = null;

		public static void GotoScene(Scene scene) {
			gotoScene = scene;
		}

		protected internal abstract void Start();
		protected internal abstract void Stop();
		protected internal abstract void Update();
		protected internal abstract void Draw();

		public void Add(GameObject obj) {
			addObjects.Add(obj);
			obj.OnStart();
		}

		public void AddAll(params GameObject[] objs) {
			foreach(var obj in objs) {
				Add(obj);
			}
		}

		public void Remove(GameObject obj) {
			removeObjects.Add(obj);
			obj.OnStop();
		}

		public void RemoveAll(params GameObject[] objs) {
			foreach (var obj in objs) {
				Remove(obj);
			}
		}

		internal void InternalUpdate() {
			foreach (var o in addObjects) {
				Objects.Add(o);
			}
			addObjects.Clear();
			// Removals run after additions, so an object added and removed in the same turn ends
			// up absent.
			foreach (var o in removeObjects) {
				Objects.Remove(o);
			}
			removeObjects.Clear();

			foreach (var o in Objects) {
				o.Update();
			}
		}

		internal void InternalDraw() {
			foreach(var o in Objects) {
				o.Draw();
			}
		}

		internal static void SwitchScene() {
			if (gotoScene != null) {
				if (CurrentScene != null)
					CurrentScene.Stop();
				CurrentScene = gotoScene;
				gotoScene = null;
				CurrentScene.Start();
			}
		}

		public IEnumerable<T> Find<T>() where T: GameObject {
			foreach(var o in Objects) {
				if (o is T) {
					yield return (T) o;
				}
			}
		}
	}
}
