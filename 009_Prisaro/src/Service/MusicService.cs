using Ownion.Service;

namespace Prisaro.Service
{
	/// <summary>
	/// The volumes, from 0 to 1, that the music and the sound effects play at.
	/// </summary>
	public class MusicService : AbstractService
	{
		private float _sfxVolume = 1f;
		private float _musicVolume = 1f;

		public float sfxVolume { get { return _sfxVolume; } }
		public float musicVolume { get { return _musicVolume; } }

		public override void Start()
		{
			ChangeUpdateMode(ServiceUpdateMode.NONE);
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
