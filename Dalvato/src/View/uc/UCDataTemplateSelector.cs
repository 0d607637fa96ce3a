/*
 * Chooses a list cell template from each item's runtime type by running fixed type tests in turn
 * and returning the matching template property. The templates are set from outside through these
 * properties, and one left unset returns null for its item type.
 */
namespace Dalvato.View.uc
{
    using System;
    using Dalvato.renrelor.web;
    using Xamarin.Forms;

    public class UCDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate titleCell { get; set; }
        public DataTemplate fileCell { get; set; }
        public DataTemplate productCell { get; set; }
        public DataTemplate daPreviewCell { get; set; }
        public DataTemplate swCell { get; set; }
        public DataTemplate hubCell { get; set; }
        public DataTemplate emptyCell { get; set; }

        public UCDataTemplateSelector()
        {
        }

        /// <summary>
        /// The tests run in order and the first match wins, so an item that is, for example, both a
        /// UCDocument and an IHub gets fileCell.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is UCTitle)
            {
                return titleCell;
            }
            if (item is UCEmpty)
            {
                return emptyCell;
            }
            if (item is UCDocument)
            {
                return fileCell;
            }
            if (item is UCProduct)
            {
                return productCell;
            }
            if (item is UCDigitalAcademyPreview)
            {
                return daPreviewCell;
            }
            if (item is Software)
            {
                return swCell;
            }
            if (item is IHub)
            {
                return hubCell;
            }
            // A null item fails every type test and lands here too.
            throw new Exception("Invalid item type");
        }
    }
}
