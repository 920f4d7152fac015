/*
 * Binds a slider to either the SFX volume or the music volume, chosen by _soundType. The slider
 * starts from the stored preference, defaulting to 1. Every value change is applied live through
 * the music service, and the last value is written back to preferences when the pointer is
 * released.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Ownion.Mediator;

using Prisaro.Service;
using Prisaro.Type.Enum;

namespace Prisaro.Mediator
{
	[RequireComponent(typeof(Slider))]
	public class SliderSetVolumeMediator : AbstractMediator, IPointerUpHandler
	{
		[SerializeField] private SoundTypeEnum _soundType;

		private Slider _sliderVolume;
		private MusicService _musicService;

		private float _volume;
		
		public SliderSetVolumeMediator () : base ()
		{
		}
		
		public override void Initialize ()
		{
			_musicService = GetService<MusicService>();
			_sliderVolume = GetComponent<Slider>();

			// Any type other than SFX is treated as music, both here and in the handlers below.
			if( _soundType == SoundTypeEnum.SFX)
			{
				_volume = MSDKGamePreferences.GetFloat(MSDKGamePreferences.PREF_SFX_VOLUME, 1f);
			}
			else
			{
				_volume = MSDKGamePreferences.GetFloat(MSDKGamePreferences.PREF_MUSIC_VOLUME, 1f);
			}

			// Set before the listener is added, so the initial value does not trigger
			// ClickOnSlider.
			_sliderVolume.value = _volume;
			
			_sliderVolume.onValueChanged.AddListener(ClickOnSlider);
		}

		private void ClickOnSlider(Single volume)
		{
			// Cached so OnPointerUp can persist the last applied value.
			_volume = volume;

			if(_soundType == SoundTypeEnum.SFX)
			{
				_musicService.SetSfxVolume(_volume);
			}
			else
			{
				_musicService.SetMusicVolume(_volume);
			}

		}

		/// <summary>
		/// Only pointer release saves the value; changes made another way are applied but stay
		/// unsaved until the next release.
		/// </summary>
		public void OnPointerUp(PointerEventData eventData)
		{
			if(_soundType == SoundTypeEnum.SFX)
			{
				MSDKGamePreferences.SetFloat(MSDKGamePreferences.PREF_SFX_VOLUME, _volume);
			}
			else
			{
				MSDKGamePreferences.SetFloat(MSDKGamePreferences.PREF_MUSIC_VOLUME, _volume);
			}
		}



	}



}
