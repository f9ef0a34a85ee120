/*
 * Reads creo_path once, on first use of the class, from Launcher\launch.config beside the
 * assembly, splitting each line at its first '=' into key and value.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace CreoAddin
{
    class Config
    {
        static Config instance = new Config();
        public static Config Instance
        {
            get
            {
                return instance;
            }
        }

        string creoPath;

        private Config()
        {
            string path = Path.GetDirectoryName(typeof(Config).Assembly.Location);
            path += "\\Launcher\\launch.config";
            var lines = File.ReadAllLines(path);
            // Pos > 0 skips lines with no '=' or a leading one; "a=b=c" gives key "a", value
            // "b=c". A duplicate key, or no creo_path key below, makes construction throw.
            var needed = lines.Select(l => new { Line = l, Pos = l.IndexOf("=") }).Where(p => p.Pos > 0).ToDictionary(p=>p.Line.Substring(0,p.Pos), p=>p.Line.Substring(p.Pos+1));
            creoPath = needed["creo_path"];
        }

        public string CreoPath
        {
            get { return creoPath; }
        }
    }
}
