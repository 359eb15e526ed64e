namespace Ralnetra.Diffex.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("Ralnetra.Diffex.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string Add
        {
            get
            {
                return ResourceManager.GetString("Add");
            }
        }

        internal static string Delete
        {
            get
            {
                return ResourceManager.GetString("Delete");
            }
        }

        internal static string ExcelFilesAreNotOpened
        {
            get
            {
                return ResourceManager.GetString("ExcelFilesAreNotOpened");
            }
        }

        internal static string ExcelIsNotInstalled
        {
            get
            {
                return ResourceManager.GetString("ExcelIsNotInstalled");
            }
        }

        internal static string FaildToOpenFile
        {
            get
            {
                return ResourceManager.GetString("FaildToOpenFile");
            }
        }

        internal static string Modify
        {
            get
            {
                return ResourceManager.GetString("Modify");
            }
        }

        internal static string UnknownErrorOccured
        {
            get
            {
                return ResourceManager.GetString("UnknownErrorOccured");
            }
        }
    }
}
