/*
 * Six export parts with no explicit values, numbered 0 to 5.
 */
namespace Garvelin.JourneyLog
{
	public enum ExportFormatPart{DateAndTime,Name,Data,Wgs84Latitude,Wgs84Longitude,OrdnanceSurvey}
}
