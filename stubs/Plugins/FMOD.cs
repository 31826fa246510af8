// Stand-in for FMOD Studio's Unity integration (FMOD.Studio, FMODUnity): silent, but it records which event plays and its parameters.
using System.Collections.Generic;

namespace FMOD.Studio
{
	public enum STOP_MODE
	{
		ALLOWFADEOUT,
		IMMEDIATE
	}

	// A handle to an event instance. The default handle refers to none, and a released one no longer
	// works, so calls on either do nothing.
	public struct EventInstance
	{
		internal FMODUnity.RuntimeManager.Instance instance;

		private bool Valid => instance != null && !instance.released;

		public void start()
		{
			if (Valid) FMODUnity.RuntimeManager.playing = instance;
		}

		public void stop(STOP_MODE mode)
		{
			if (Valid && FMODUnity.RuntimeManager.playing == instance) FMODUnity.RuntimeManager.playing = null;
		}

		// The event keeps playing until stopped, as in FMOD; only the handle is given up.
		public void release()
		{
			if (Valid) instance.released = true;
		}

		public void setParameterValue(string name, float value)
		{
			if (Valid) instance.parameters[name] = value;
		}
	}
}

namespace FMODUnity
{
	public static class RuntimeManager
	{
		internal class Instance
		{
			public string path;
			public bool released;
			public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
		}

		internal static Instance playing;

		// Path of the event started last and not stopped since, or null when none plays.
		public static string Playing => playing?.path;

		// Parameter values of that event (null when none plays).
		public static IReadOnlyDictionary<string, float> PlayingParameters => playing?.parameters;

		public static FMOD.Studio.EventInstance CreateInstance(string path)
		{
			return new FMOD.Studio.EventInstance { instance = new Instance { path = path } };
		}
	}
}
