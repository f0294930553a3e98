/*
 * Describes a selectable resource by code name, descriptions, enabled state and numeric code, with
 * constants for building and splitting those codes.
 */
namespace BoardPrg4.Biz {
	public interface IResource {

		string codeName();
		string description();
		string shortDescription();
		bool isEnabled();
		int numericCode();

	}

	static public class IResourceConsts {

		public const int IRESOURCE_FIXED_SIZE = 28;

		public const int IRESOURCE_SRC_DI			=          0;
		public const int IRESOURCE_SRC_DO			=       2048;
		public const int IRESOURCE_SRC_AL			=	    4096;
		public const int IRESOURCE_SRC_ST			=	    6144;
		public const int IRESOURCE_SRC_ANTHR		=	    8192;

		public const int IRESOURCE_DEST_DI			=	    2048;
		public const int IRESOURCE_DEST_DO			=	       0;
		public const int IRESOURCE_DEST_TIM_STA		=	   10240;
		public const int IRESOURCE_DEST_TIM_RES		=	   12288;

		/// <summary>
		/// Masks split a code: 31744 is 0x7C00, bits 10 to 14, and 1023 is 0x3FF, bits 0 to 9; for
		/// example 2053 gives 2048 and index 5.
		/// </summary>
		public const int IRESOURCE_ID_MASK			=	   31744;
		public const int IRESOURCE_INDEX_MASK		=	    1023;

	}
}
