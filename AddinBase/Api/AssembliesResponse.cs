/*
 * Holds an assembly upload reply: a message, the stored assembly's id, visibility, name, path and
 * upload details, and a viewer URL.
 */
namespace AddinBase.Api {
    public class AssembliesResponse {
        public string message;
        public Assembly assembly;
        public string viewerUrl;

        public class Assembly {
            public string _id;
            public bool isPublic;
            public string name;
            public string path;
            public string uploadedAt;
            public string uploadedBy;
        }
    }
}
