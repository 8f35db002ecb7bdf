// Stand-in for the ThunderCloud web service, which is not in the commit (stubs/ThunderCloudWebService):
// what its web API handlers share.
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Garvelin.ThunderCloud.DataAccess;

namespace ThunderCloudWebService
{
    /// <summary>
    /// A web API request (&lt;handler&gt;.ashx, always POST): the signed-in user, whose id is the subject
    /// of the request's bearer token, the database, and the request's fields, from a form-urlencoded
    /// body or from the parts of a multipart one (whose part "dat" is Data).
    /// </summary>
    public sealed class ApiRequest
    {
        private static readonly ConcurrentDictionary<(Type, string), XmlSerializer> s_serializers = new ConcurrentDictionary<(Type, string), XmlSerializer>();

        public HttpListenerContext Context { get; private set; }
        public Garvelin2Entities Db { get; private set; }
        public User User { get; private set; }
        public NameValueCollection Form { get; private set; }
        public byte[] Data { get; private set; }

        /// <summary>
        /// Maps a handler that runs for the signed-in user; a request without a valid access token is
        /// answered 401.
        /// </summary>
        public static void Map(WebServer server, string path, Action<ApiRequest> handler)
        {
            server.Map(path, context =>
            {
                var claims = Jwt.FromBearer(context.Request);
                using (var ae = new Garvelin2Entities())
                {
                    var user = claims == null ? null : ae.Users.Find(int.Parse(claims["sub"].GetString()));
                    if (user == null)
                    {
                        WebServer.Reply(context.Response, 401, "Not signed in", "text/plain");
                        return;
                    }
                    var request = new ApiRequest { Context = context, Db = ae, User = user, Form = new NameValueCollection() };
                    if ((context.Request.ContentType ?? string.Empty).StartsWith("multipart/form-data"))
                    {
                        var content = new StreamContent(context.Request.InputStream);
                        content.Headers.ContentType = MediaTypeHeaderValue.Parse(context.Request.ContentType);
                        foreach (var part in content.ReadAsMultipartAsync().Result.Contents)
                        {
                            var bytes = part.ReadAsByteArrayAsync().Result;
                            var name = part.Headers.ContentDisposition.Name.Trim('"');
                            if (name == "dat")
                            {
                                request.Data = bytes;
                            }
                            else
                            {
                                request.Form[name] = Encoding.UTF8.GetString(bytes);
                            }
                        }
                    }
                    else
                    {
                        request.Form = WebServer.ReadForm(context.Request);
                    }
                    handler(request);
                }
            });
        }

        /// <summary>
        /// The signed-in user's group as the client knows it (the drawing group, whose id the user
        /// validation gives), whose members share files, or null.
        /// </summary>
        public Group SharingGroup()
        {
            return Db.GroupUsers.Where(gu => gu.UserId == User.Id && gu.Group.TypeId == 3).Select(gu => gu.Group).FirstOrDefault();
        }

        /// <summary>
        /// Answers the XML in plain text (ThunderCloudService reads it so where it does not unzip).
        /// </summary>
        public void Reply(XElement xml)
        {
            WebServer.Reply(Context.Response, 200, xml.ToString(), "text/xml");
        }

        /// <summary>
        /// Answers the XML zipped, as ThunderCloudService unzips it.
        /// </summary>
        public void ReplyZipped(XElement xml)
        {
            WebServer.ReplyZipped(Context.Response, xml.ToString());
        }

        /// <summary>
        /// The zipped reply &lt;root&gt;&lt;error&gt;…&lt;/error&gt;&lt;/root&gt; (ThunderCloudResponse.Error).
        /// </summary>
        public void ReplyError(string error)
        {
            ReplyZipped(new XElement("root", new XElement("error", error)));
        }

        /// <summary>
        /// One of the client's own reply classes as XmlSerializer writes it, as an element of the given
        /// name, without namespaces.
        /// </summary>
        public static XElement Element(object value, string name)
        {
            var serializer = s_serializers.GetOrAdd((value.GetType(), name), key => new XmlSerializer(key.Item1, new XmlRootAttribute(key.Item2)));
            var document = new XDocument();
            using (var writer = document.CreateWriter())
            {
                serializer.Serialize(writer, value, new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty }));
            }
            return document.Root;
        }

        /// <summary>
        /// The name and bytes of the first entry of a zip archive, as the client zips an upload.
        /// </summary>
        public static (string Name, byte[] Bytes) Unzip(byte[] zip)
        {
            using (var input = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(new MemoryStream(zip)))
            {
                var entry = input.GetNextEntry();
                var output = new MemoryStream();
                input.CopyTo(output);
                return (entry.Name, output.ToArray());
            }
        }
    }
}
