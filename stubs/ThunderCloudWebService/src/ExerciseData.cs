// Stand-in for the ThunderCloud web service, which is not in the commit (stubs/ThunderCloudWebService):
// the exercise's ORBAT and situational data, and the users' breadcrumb trails.
using System.Xml.Linq;

namespace ThunderCloudWebService
{
    /// <summary>
    /// The ORBAT and the situational data come from the exercise system, which is not here: they are
    /// the files Orbat.xml (an &lt;orbat&gt; element) and Situation.xml (a &lt;situation&gt; element) of the
    /// data folder (DataFiles), as the user provides them, or empty lists. Breadcrumbs: the live-comms
    /// server keeps no positions (its settings SaveBreadcrumbs and BreadcrumbLife are read by
    /// nothing), so there are no trails.
    /// </summary>
    public sealed class ExerciseData
    {
        public ExerciseData(WebServer server)
        {
            ApiRequest.Map(server, "/GetOrbat.ashx", r => r.ReplyZipped(new XElement("root",
                Load("Orbat.xml") ?? new XElement("orbat", new XElement("groups"), new XElement("players")))));
            ApiRequest.Map(server, "/SituationalDataHandler.ashx", SituationalData);
            ApiRequest.Map(server, "/GetBreadcrumbs.ashx", r => r.ReplyZipped(new XElement("root", new XElement("breadcrumbs"))));
        }

        /// <summary>
        /// Command 0, the situational data; the exercise's data are the user's file, so command 1
        /// (delete the control measures) is refused.
        /// </summary>
        private static void SituationalData(ApiRequest r)
        {
            if (r.Form["command"] != "0")
            {
                r.ReplyError("Unknown command");
                return;
            }
            r.ReplyZipped(new XElement("root", Load("Situation.xml") ?? new XElement("situation",
                new XElement("indirectfire"), new XElement("obstacles"), new XElement("nbcmissions"), new XElement("controlmeasures"), new XElement("plannames"))));
        }

        /// <summary>
        /// The root element of a file of the data folder, or null where there is none.
        /// </summary>
        private static XElement Load(string name)
        {
            var path = DataFiles.Find(name);
            return path == null ? null : XElement.Load(path);
        }
    }
}
