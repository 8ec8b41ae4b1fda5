/*
 * Immutable name and ID pair for one listed profile; the ID is kept as text, so GetProfiles can
 * pass the library's ID strings on unchanged.
 */
namespace ProfilesApi
{
    public struct ProfileInfo
    {
        private string name;
        private string id;

        public ProfileInfo(string profileName, string profileID)
        {
            name = profileName;
            id = profileID;
        }

        public string ProfileName
        {
            get
            {
                return name;
            }

        }


        public string ProfileID
        {
            get
            {
                return id;
            }
        }
    }
}
