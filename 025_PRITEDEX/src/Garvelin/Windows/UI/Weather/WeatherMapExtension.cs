using Garvelin.Core;
using Garvelin.iOS.MapEngine;
using Garvelin.iOS.UI;
using Garvelin.MapEngine;

namespace Garvelin.Windows.UI.Weather
{
    /// <summary>
    /// The weather over the map: wind barbs at the altitude chosen in the sidebar's filters and
    /// the METAR weather of the airfields, both redrawn when the weather is turned on or off.
    /// </summary>
    public class WeatherMapExtension : MapExtension
    {
        public WindRendererDynamicLayerPainter WindRenderer { get; private set; }

        public override string Identifier
        {
            get
            {
                return "WEATHER";
            }
        }

        public override void Setup()
        {
            WindRenderer = new WindRendererDynamicLayerPainter(MapSceneManager);
            DynamicLayerPainters.Add(WindRenderer);

            DynamicLayerPainters.Add(new AirfieldWeatherDynamicLayerPainter(MapSceneManager));

            SettingsManager.ShowWeatherSettingChanged += (sender, e) => InvokeOnMainThread(MapSceneManager.RefreshDynamicLayer);
        }
    }
}
