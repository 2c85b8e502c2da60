using System.Collections.Generic;
using System.ComponentModel;
using QUARONEX.LibGo.PropertyBag.Helpers;

namespace QUARONEX.LibGo.Helpers
{
    /// <summary>
    /// Access key of an S3 bucket; handed to GDAL as path-specific ("PSO:") options of the
    /// /vsis3/ bucket.
    /// </summary>
    public class AWSS3Authentication : AuthenticationEntry
    {
        [PropGrid]
        public string AccessKeyId { get; set; }

        [PropGrid]
        [PasswordPropertyText(true)]
        public string SecretAccessKey { get; set; }

        [PropGrid]
        public string Region { get; set; }

        public override void Apply(ref string connection, Dictionary<string, string> options)
        {
            options["PSO:AWS_ACCESS_KEY_ID"] = AccessKeyId;
            options["PSO:AWS_SECRET_ACCESS_KEY"] = SecretAccessKey;
            if (!string.IsNullOrEmpty(Region))
                options["PSO:AWS_REGION"] = Region;
        }
    }
}
