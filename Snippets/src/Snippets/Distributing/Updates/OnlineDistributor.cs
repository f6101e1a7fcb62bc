/*
 * Describes one distributor offered online, read from or written to JSON through data contracts
 * under the member names given. Version turns the version text into a System.Version. Equals and
 * GetHashCode use all six serialized fields, so two entries match only when every field matches.
 */
using System;
using System.Runtime.Serialization;

namespace Snippets.Distributing.Updates
{
    [DataContract]
    public class OnlineDistributor
    {
        [DataMember(Name = "DownloadURL")]
        public string DownloadUrl { get; set; }

        [DataMember(Name = "Identifier")]
        public string DistributorId { get; set; }

        [DataMember(Name = "Version")]
        public string VersionString { get; set; }

        [DataMember(Name = "VersionNumber")]
        public int VersionNumber { get; set; }

        [DataMember(Name = "DisplayName")]
        public string DisplayName { get; set; }

        [DataMember(Name = "IconImageURL")]
        public string IconImageURL { get; set; }

        /// <summary>
        /// Not a data member, so it is never serialized; null, empty or unparsable text such as
        /// "beta" yields 0.0 from new Version(), while "1.2.3" yields 1.2.3.
        /// </summary>
        public Version Version { 
            get
            {
                Version t;
                if (string.IsNullOrEmpty(VersionString) || !Version.TryParse(VersionString, out t))
                {
                    return new Version();
                }

                return t;
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type match, so a derived instance never equals a base one.
            if (obj.GetType() != GetType()) return false;
            return Equals((OnlineDistributor) obj);
        }

        protected bool Equals(OnlineDistributor other)
        {
            return string.Equals(DownloadUrl, other.DownloadUrl) && string.Equals(DistributorId, other.DistributorId) &&
                   string.Equals(VersionString, other.VersionString) && VersionNumber == other.VersionNumber &&
                   string.Equals(DisplayName, other.DisplayName) && string.Equals(IconImageURL, other.IconImageURL);
        }

        public override int GetHashCode()
        {
            // Mixes the same fields Equals compares, multiplying by 397 and xoring; unchecked lets
            // the multiply wrap on overflow, and null fields count as 0. Changing any settable
            // field changes the hash.
            unchecked
            {
                var hashCode = (DownloadUrl != null ? DownloadUrl.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (DistributorId != null ? DistributorId.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (VersionString != null ? VersionString.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ VersionNumber;
                hashCode = (hashCode*397) ^ (DisplayName != null ? DisplayName.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (IconImageURL != null ? IconImageURL.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
