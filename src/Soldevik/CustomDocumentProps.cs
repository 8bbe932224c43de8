/*
 * Stores string ids as custom document properties of one presentation, so they are saved with the
 * file. UpdateId deletes any property with the key before adding it again, and GetId removes a
 * property it finds empty.
 */
using PowerPoint = Microsoft.Office.Interop.PowerPoint;
using Office = Microsoft.Office.Core;

namespace Soldevik
{
    public class CustomDocumentProps
    {
        private PowerPoint.Presentation PresentationData { get; set; }

        public CustomDocumentProps(PowerPoint.Presentation presentation)
        {
            PresentationData = presentation;
        }

        /// <summary>
        /// The false argument adds the property as a plain value not linked to content.
        /// </summary>
        private void SetId(string key, string value)
        {
            (PresentationData.CustomDocumentProperties as Office.DocumentProperties).Add(
                key,
                false,
                Office.MsoDocProperties.msoPropertyTypeString,
                value);
        }

        /// <summary>
        /// Returns the value of the named property as a string, or an empty string when no property
        /// has that name or the value is not a string; an empty value also deletes the property.
        /// </summary>
        public string GetId(string key)
        {
            string identifier = string.Empty;
            Office.DocumentProperties docProperty = PresentationData.CustomDocumentProperties as Office.DocumentProperties;
            foreach (Office.DocumentProperty item in docProperty)
                if (item.Name == key)
                {
                    identifier = docProperty[key].Value as string;
                    if (string.IsNullOrEmpty(identifier))
                    {
                        docProperty[key].Delete();
                    }
                }
            return identifier;
        }

        public void DeleteId(string key)
        {
            Office.DocumentProperties docProperty = PresentationData.CustomDocumentProperties as Office.DocumentProperties;
            foreach (Office.DocumentProperty item in docProperty)
                if (item.Name == key)
                    docProperty[key].Delete();
        }

        public void UpdateId(string key, string value)
        {
            DeleteId(key: key);
            SetId(key: key, value: value);
        }
    }

}
