/*
 * Shows performance statistics in a UI Text. On initialization, if a PerformanceModel exists, it
 * clears the text and binds a handler to the model's statisticDataChanged signal. Each time the
 * signal fires, the handler rebuilds the whole text from the model's current values.
 */
using UnityEngine;
using UnityEngine.UI;
using Ownion.Event;
using Ownion.Mediator;
using Ownion.Model;
using ZalriRo.Model;

namespace ZalriRo.Mediator
{
	public class PerformanceDebugMediator : AbstractMediator
	{
		public override void Initialize()
		{
			if(ModelExists<PerformanceModel>())
			{
				t.text = "";
				_performanceModel = GetModel<PerformanceModel>();
				_performanceModel.statisticDataChanged.Bind (PerformanceChangedHandler);
			}
		}

		private PerformanceModel _performanceModel = null;

		public void PerformanceChangedHandler(bool a)
		{
			t.text = "FPS Esperance : "+_performanceModel.esperance.ToString()+"\n";
			t.text += "FPS Variace : "+_performanceModel.variance.ToString()+"\n";
			// Reads the static resolution list at the current index, so the list must already hold
			// entries; the service fills it in Start, before its timers can raise the signal.
			t.text+="Screen : "+PerformanceModel.resolutions[PerformanceModel.resolutionIndex].width+"x"+PerformanceModel.resolutions[PerformanceModel.resolutionIndex].height+"\n";
			t.text += "QualityLevel : TextureLevel="+_performanceModel.graphicMode+"  GlobalPerformance="+_performanceModel.globalPerformanceScore+"\n";
			t.text += "Terrain Detail: distance="+_performanceModel.detailDistance+" density="+_performanceModel.detailDensity+"\n";
			t.text += "Terrain Mesh: pixelError="+_performanceModel.pixelError+" maxLOD="+_performanceModel.heightmapMaximumLOD+"\n";
			t.text += "Terrain Texture: basemapDist="+_performanceModel.basemapDistance+"\n";
		}

		public Text t = null;
	}
}
