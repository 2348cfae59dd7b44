namespace Assets.Scripts
{
	/// <summary>
	/// Base of the tweens that a screen advances by hand each frame: start runs up to end, then the
	/// tween calls back and sets ended.
	/// </summary>
	public abstract class Tween
	{
		public delegate void Callback ();

		public float start;
		public float end;
		public bool ended;

		public abstract void Update (float delta);
	}
}
