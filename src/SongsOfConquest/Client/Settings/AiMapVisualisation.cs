namespace SongsOfConquest.Client.Settings
{
    //Type of visualisation of ai map data 
    public enum AiMapVisualisation
    {
        ThreatMap,
        Off
    }
}
