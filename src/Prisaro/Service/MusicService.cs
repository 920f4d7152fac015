using Ownion.Service;

namespace Prisaro.Service
{
	/// <summary>
	/// The volumes, from 0 to 1, that the music and the sound effects play at, starting from the
	/// saved ones.
	/// </summary>
	public class MusicService : AbstractService
	{
		private float _sfxVolume = 1f;
		private float _musicVolume = 1f;

		public float sfxVolume { get { return _sfxVolume; } }
		public float musicVolume { get { return _musicVolume; } }

		public override void Start()
		{
			_sfxVolume = MSDKGamePreferences.GetFloat(MSDKGamePreferences.PREF_SFX_VOLUME, 1f);
			_musicVolume = MSDKGamePreferences.GetFloat(MSDKGamePreferences.PREF_MUSIC_VOLUME, 1f);
			ChangeUpdateMode(ServiceUpdateMode.MONITORING);
		}

		public void SetSfxVolume(float volume)
		{
			_sfxVolume = volume;
		}

		public void SetMusicVolume(float volume)
		{
			_musicVolume = volume;
		}

		public override void Update() {}

		public override void Stop() {}
	}
}
