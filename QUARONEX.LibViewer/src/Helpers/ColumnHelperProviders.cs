/*
 * Holds the fixed provider lists that column helper pickers draw from, one list per kind of
 * helper: edit, hidden, read-only and not-null. Each list starts with a NoColumnHelperProvider,
 * and the providers keep the order in which they are written here.
 */
using QUARONEX.LibGo.Data.Feature.ColumnHelpers;
using System.Collections.Generic;
namespace QUARONEX.LibViewer.Helpers
{
	public static class ColumnHelperProviders
	{
		/// <summary>
		/// Ten edit providers, covering pick lists, look-ups, subtype domains and file handling;
		/// the first entry stands for having no helper.
		/// </summary>
		public static readonly List<IColumnHelperProvider> EditHelperProviders = new List<IColumnHelperProvider>()
		{
			new NoColumnHelperProvider(),
			new PickListEditHelperProvider(),
			new ConditionalPickListEditHelperProvider(),
			new LookUpEditHelperProvider(),
			new LookUpTableEditHelperProvider(),
			new ConditionalLookUpEditHelperProvider(),
			new SubTypeDomainEditHelperProvider(),
			new FileNameBrowseEditHelperProvider(),
			new CopyFileEditHelperProvider(),
			new FileDataBrowseEditHelperProvider()
		};

		public static readonly List<IColumnHelperProvider> HiddenColumnHelperProviders = new List<IColumnHelperProvider>()
		{
			new NoColumnHelperProvider(),
			new AlwaysHiddenColumnHelperProvider(),
			new ConditionalHiddenColumnHelperProvider(),
			new SubtypeHiddenColumnHelperProvider()
		};

		/// <summary>
		/// The always, conditional and subtype read-only providers follow the first entry, as in
		/// the hidden list.
		/// </summary>
		public static readonly List<IColumnHelperProvider> ReadonlyColumnHelperProviders = new List<IColumnHelperProvider>()
		{
			new NoColumnHelperProvider(),
			new AlwaysReadonlyColumnHelperProvider(),
			new ConditionalReadonlyColumnHelperProvider(),
			new SubtypeReadonlyColumnHelperProvider()
		};

		/// <summary>
		/// Has no subtype entry, unlike the hidden and read-only lists.
		/// </summary>
		public static readonly List<IColumnHelperProvider> NotNullColumnHelperProviders = new List<IColumnHelperProvider>()
		{
			new NoColumnHelperProvider(),
			new AlwaysNotNullColumnHelperProvider(),
			new ConditionalNotNullColumnHelperProvider()
		};
	}
}
