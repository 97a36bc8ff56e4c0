/*
 * Matches a file to an XML item type when the root element read by FileUtilities equals
 * RootElement; a null result never matches.
 */
namespace Intel.NORLAVEX.Framework.DocumentModel
{
    public class XmlItemTypeParameters : IFileItemTypeParameters
    {
        public string RootElement { get; set; }

	public bool FileMatch(string FilePath)
        {
            string result = Intel.NORLAVEX.Common.Utilities.FileUtilities.GetFileRootElement(FilePath);
            if (result == null)
            {
                return false;
            }
            return (result == RootElement);
        }

	public XmlItemTypeParameters(string rootElement)
        {
            RootElement = rootElement;
        }
    }
}
