/*
 * Holds the shared performance state that the performance service and its properties write: FPS
 * mean and variance, the current quality level and the terrain settings. It also holds a static
 * list of candidate screen resolutions that lasts for the whole process, and a signal that tells
 * listeners when the statistics change.
 */
using System.Collections.Generic;
using UnityEngine;
using Ownion;
using Ownion.Model;
using Ownion.Service;
using Signal;

namespace ZalriRo.Model
{
	public class ScreenResolution
	{
		public int height = 0;
		public int width = 0;

		public ScreenResolution(int h, int w)
		{
			height = h;
			width = w;
		}
	}

	public class PerformanceModel : AbstractStateModel
	{
		public Signal<bool> statisticDataChanged
		{
			get
			{
				return _statisticDataChanged;
			}
		}
		private Signal<bool> _statisticDataChanged = new Signal<bool>();

		internal float esperance = 0f;
		internal float variance = 0f;
		internal int graphicMode = QualitySettings.GetQualityLevel();

		internal static bool resolutionInitialized = false;
		internal static Resolution startResolution;
		internal static List<ScreenResolution> resolutions = new List<ScreenResolution>();
		/// <summary>
		/// Index of the resolution in use; 0 is the full start resolution and higher indices are
		/// smaller.
		/// </summary>
		internal static int resolutionIndex = 0;

		internal List<Terrain> terrains = null;
		internal float detailDistance = -1f;
		internal float detailDensity = -1f;
		internal float pixelError = -1f;
		internal float basemapDistance = -1f;
		internal int heightmapMaximumLOD = -1;

		internal float globalPerformanceScore = 0f;

		public void DowngradeResolution()
		{
			// Steps one entry toward smaller sizes and stays on the last entry once it is reached.
			if (resolutionIndex+1 < resolutions.Count)
			{
				resolutionIndex++;
				Screen.SetResolution(resolutions[resolutionIndex].width,resolutions[resolutionIndex].height, true);
			}
		}

		public override void Reset()
		{
			_statisticDataChanged.Dispose();
			base.Reset();
		}

		public override void Destroy()
		{
			_statisticDataChanged.Dispose();
			base.Destroy();
		}
	}
}
