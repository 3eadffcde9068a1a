/*
 * Names the kinds of data the Excel export and import handle, and the categories under which
 * captions are looked up.
 */
namespace CASApplication
{
    public static class AppDefines
    {
        /// <summary>
        /// The values are implicit and counted from 0 in declaration order, so inserting a member
        /// renumbers every later one.
        /// </summary>
        public enum DataType
        {
            DATA_PRODUCT_PLU,
            DATA_PRODUCT_DEPARTMENT,
            DATA_PRODUCT_GROUP,
            DATA_PRODUCT_TAXRATE,
            DATA_PRODUCT_SALEMESSAGE,
            DATA_PRODUCT_ORIGIN,
            DATA_PRODUCT_BARCODE,
            DATA_PRODUCT_TARE,
            DATA_PRODUCT_PAKCUNIT,
            DATA_PRODUCT_DISCOUNT,
            DATA_PRODUCT_INGRE,
            DATA_PRODUCT_NUTRITION,
            DATA_PRODUCT_TRACE_HISTORY,
            DATA_PRODUCT_TRACE_COUNTRY,
            DATA_PRODUCT_TRACE_SLAUGHTERHOUSE,
            DATA_PRODUCT_TRACE_CUTTINGHALL,
            DATA_PRODUCT_KTRACE_HISTORY,
            DATA_PRODUCT_KTRACE_GRADE,
            DATA_PRODUCT_KTRACE_SLAUGHTER,
            DATA_PRODUCT_KTRACE_USE,
            DATA_PRODUCT_KTRACE_PART,
            DATA_STORE,
            DATA_USER_CLERK,
            DATA_USER_CUSTOMER,
            DATA_PRODUCT_TICKER,
            DATA_PRODUCT_SCANNERMAP,
            DATA_PRODUCT_MOVIE,
            DATA_SYSTEM_LABELCAPTION,
            DATA_PRODUCT_CATEGORY,
            DATA_PRODUCT_SLIDESHOW
        }

        /// <summary>
        /// GetCaption keys captions by this enum's name, so each member is also the Caption.ini
        /// section, such as [FUNCTIONS], whose keys it reads.
        /// </summary>
        public enum AppCaptionCategory
        {
            FUNCTIONS,
            EXCEPTION
        }
    }
}
