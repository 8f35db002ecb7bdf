/*
 * Holds HTML fragments and small builders that render a printable route briefing page. Composite
 * format strings are filled with string.Format, and the helper methods return pieces of markup
 * that callers pass into the larger templates. A route leg table is built from heading cells, rows
 * of cells wrapped by DivOfClass, and footer cells, all joined by RouteLegTable. That result,
 * together with the frequency and airspace tables, then fills Page. Text cells are HTML-encoded by
 * default, but the wrapping templates insert their arguments exactly as given.
 */
using System.Web;

namespace Garvelin.RoutePlan
{
	internal static class RouteBriefingHtmlTemplates
	{
		/// <summary>
		/// Every literal CSS brace is doubled because string.Format treats a single brace as a
		/// placeholder. Placeholders are {0} for the leg table, {1} and {2} for the two frequency
		/// tables shown side by side, {3} for airspace, {4} for the image source, {5} for the title
		/// and {6} for the text after "Using". The script prints the browser's own date each time
		/// the page is viewed.
		/// </summary>
		public const string Page = @"<html>
<head><meta http-equiv='x-ua-compatible' content='ie=edge'>
	<meta name='viewport' content='width=device-width, initial-scale=1'>
<link rel='StyleSheet' HREF='normalize.css'/>
<style>
		body {{
			font-family:Helvetica;
			margin:0px;
			padding:0px;
		}}
		.pagetitle {{
			font-weight:bold;
			font-size:larger;
			background-color:#000;
			color:white;
			padding-left:22px;
			padding-top:7px;
			padding-bottom:7px;
			margin-bottom:12px;
		}}
		.sectiontitle {{
			font-weight:bold;
			font-size:large;
			background-color:#000;
			color:white;
			padding-left:22px;
			padding-top:7px;
			padding-bottom:7px;
			margin-bottom:12px;
		}}
		.date {{
			text-align:center;
			vertical-align:middle;
			margin-right:12px;
			margin-top:10px;
			padding-right:5px;
			padding-left:5px;
			font-weight:bold;
			background-color:#66ccfe;
		}}
		.title {{
			text-align:center;
			vertical-align:middle;
			border:1px solid gray;
			display:table-cell;
			padding-right:5px;
			padding-left:5px;
			font-weight:bold;
			background-color:#66ccfe;
		}}
		.text {{
			color:#111;
			text-align:center;
			vertical-align:middle;
			border:1px solid gray;
			display:table-cell;
			padding-right:5px;
			padding-left:5px;
		}}
		.textbold {{
			color:#111;
			text-align:center;
			vertical-align:middle;
			border:1px solid gray;
			display:table-cell;
			padding-right:5px;
			padding-left:5px;
			font-weight:bold;
		}}
		.plogtable {{
			display:inline-table;
			padding-left:10px;
			padding-right:10px;
			padding-bottom:10px;
		}}
		.plogtablesidebyside {{
			display:inline-table;
			vertical-align:top;
			padding-left:10px;
			padding-bottom:10px;
		}}
		.row {{
			display:table-row;
			/*margin-top:auto;*/
			/*break-after:always;*/
			/*break-inside: avoid;*/
		}}
		.rowalternate {{
			display:table-row;
			background-color:#d6d6e0;
			/*margin-top:auto;*/
			/*break-after:always;*/
			/*break-inside: avoid;*/
		}}
		.heading {{
			display:table-row;
			/*margin-top:auto;*/
			background-color:#d6d6e1;
		}}
		.footer {{
			/*margin-top:auto;*/
			display:table-row;
		}}
		.foot {{
			text-align:center;
			border:1px solid gray;
			display:table-cell;
		}}
		.footbold {{
			text-align:center;
			border:1px solid gray;
			display:table-cell;
			font-weight:bold;
		}}
		.footblank {{
			text-align:center;
			display:table-cell;
		}}
		#legtablecontainer {{
			text-align:center;
			width:100%
		}}
		@media print {{
			table {{ display: block; page-break-inside:auto }}
    		tr    {{ display: block; page-break-inside:avoid; page-break-after:auto }}
   			thead {{ display: block; display:table-header-group }}
    		tfoot {{ display: block; display:table-footer-group }}
    	}}
	</style>
</head>
<body>
	<div class='pagetitle'>{5}</div>
	
	<span class='plogtablesidebyside'>
		<div>
			<img src='{4}' style='height:68px' />
		</div>
	</span>
	<span class='plogtablesidebyside'>
		<div class='row'>
			<!--<div class='title'>Engine Start</div><div class='text' style='width:110px;height:35px;'></div>
			<div class='title'>Takeoff</div><div class='text' style='width:110px;height:35px;'></div>-->
			<div data>
				<br/>
				Route Briefing for <script language=""javascript"">
					var today = new Date();
					document.write(today);					
				</script>
				<br/>
				Using {6}
			</div>
		</div>
		<!--<div class='row'>
			<div class='title'>Landing</div><div class='text' style='width:110px;height:35px;'></div>
			<div class='title'>Engine Stop</div><div class='text' style='width:110px;height:35px;'></div>
		</div>-->
	</span>
	<br /><br />
	
	<div class='sectiontitle'>Route Legs</div>
	{0}
	<br />
	
	<div class='sectiontitle'>Frequencies</div>
	{1}&nbsp;&nbsp;{2}
	<br /><br />
	
	<div class='sectiontitle'>Enroute Airspace</div>
	{3}
</body></html>";

        /// <summary>
        /// Fixed ten-column leg table: {0} takes the rows and {1} takes the footer. The RouteRow
        /// and RouteFooterRow cells line up with these ten headings.
        /// </summary>
        public const string RouteLegTableOld = @"<div id='legtablecontainer'>
	<div id='waypoints' class='plogtable'>
		<div class='heading'>
			<span class='title'>Leg</span>
			<span class='title'>Altitude</span>
			<span class='title'>Trk True</span>
			<span class='title'>Wind</span>
			<span class='title'>Hdg Mag</span>
			<span class='title'>Dist</span>
			<span class='title'>Gnd Spd</span>
			<span class='title'>Time</span>
			<span class='title'>Fuel Used</span>
			<span class='title'>Fuel/hr</span>
		</div>
		{0}
		{1}
	</div>
</div>";

		/// <summary>
		/// {0} is the row class, such as row or rowalternate for striping. {1} to {10} are the ten
		/// cells in heading order, and {5} and {8} use the bold cell style.
		/// </summary>
		public const string RouteRow = @"<div class='{0}'>
	<span class='text'>{1}</span><span class='text'>{2}</span><span class='text'>{3}</span>
	<span class='text'>{4}</span><span class='textbold'>{5}</span><span class='text'>{6}</span><span class='text'>{7}</span>
	<span class='textbold'>{8}</span><span class='text'>{9}</span><span class='text'>{10}</span>
</div>";

		/// <summary>
		/// Ten cells to match the leg headings. Only the sixth, eighth and ninth positions, {0},
		/// {1} and {2}, hold values, and the rest stay blank so the totals sit under their columns.
		/// </summary>
		public const string RouteFooterRow = @"<div class='footer'>
	<span class='footblank'></span><span class='footblank'></span><span class='footblank'></span><span class='footblank'></span>
	<span class='footblank'></span><span class='foot'>{0}</span><span class='footblank'></span><span class='foot'>{1}</span>
	<span class='foot'>{2}</span><span class='footblank'></span>
</div>";

		/// <summary>
		/// Blank footer cell with no border, used for padding footer positions that have no total.
		/// </summary>
		public const string RouteFooterBlankCell = "<span class='footblank'></span>";

		/// <summary>
		/// {0} takes the concatenated FrequencyRow entries.
		/// </summary>
		public const string FrequencyTable = @"<span id='airfieldfrequencies' class='plogtablesidebyside'>
		<div class='heading'>
			<span class='title'>Name</span><span class='title'>Type</span><span class='title'>Frequency</span>
		</div>
		{0}
	</span>";

		//cssClass, name, type, frequency
		public const string FrequencyRow = @"<div class='{0}'>
	<span class='text'>{1}</span><span class='text'>{2}</span><span class='text'>{3}</span>
</div>";

		/// <summary>
		/// {0} takes the concatenated NavaidFrequencyRow entries.
		/// </summary>
		public const string NavaidFrequencyTable = @"<span id='navaidfrequencies' class='plogtablesidebyside'>
		<div class='heading'>
			<span class='title'>Name</span>
			<span class='title'>Morse Code</span>
			<span class='title'>Type</span>
			<span class='title'>Frequency</span>
		</div>
		{0}
	</span>";

		//cssClass, name, morseCode, type, frequency
		public const string NavaidFrequencyRow = @"<div class='{0}'>
	<span class='text'>{1}</span><span class='text'>{2}</span><span class='text'>{3}</span><span class='text'>{4}</span>
</div>";

		/// <summary>
		/// {0} takes the concatenated AirspaceRow entries.
		/// </summary>
		public const string AirspaceTable = @"<div id='waypoints' class='plogtable'>
		<div class='heading'>
			<span class='title'>Name</span>
			<span class='title'>Class</span>
			<span class='title'>Description</span>
		</div>
		{0}
	</div>";

		//cssClass, name, class, description
		public const string AirspaceRow = @"<div class='{0}'>
	<span class='text'>{1}</span><span class='text'>{2}</span><span class='text'>{3}</span>
</div>";

		#region helper methods
		//heading(s), content, footer
		public static string RouteLegTable(
			string heading,
			string content,
			string footer)
		{
			// Dynamic variant of RouteLegTableOld. The heading cells come from the caller, and the
			// footer cells are wrapped in the footer div here, so pass bare cells rather than a
			// RouteFooterRow. None of the three arguments is encoded.
			return string.Format(@"<div id='legtablecontainer'>
	<div id='waypoints' class='plogtable'>
		<div class='heading'>
			{0}
		</div>
		{1}
		<div class='footer'>
			{2}
		</div>
	</div>
</div>", heading, content, footer);
		}

		//name
		public static string RouteLegTableHeading(string name)
		{
			// The name is HTML-encoded, so "A&B" renders as the literal text A&B.
			return string.Format("<span class='title'>{0}</span>",
				HttpUtility.HtmlEncode(name));
		}

		//divClass, content ie row cells
		public static string DivOfClass(string divClass, string content)
		{
			// Neither argument is encoded, because the content is expected to be cell markup that
			// is already built.
			return string.Format("<div class='{0}'>{1}</div>", divClass, content);
		}

		//content
		public static string RouteRowCell(string content, bool htmlEncode = true)
		{
			// A null or empty value becomes a non-breaking space entity instead of nothing, so
			// RouteRowCell(null) yields "<span class='text'>&nbsp</span>".
			if (string.IsNullOrEmpty(content))
			{
				content = "&nbsp";
			}
			else if (htmlEncode)
			{
				// With encoding on, "<5" becomes "&lt;5". Passing false lets the caller insert its
				// own markup unchanged.
				content = HttpUtility.HtmlEncode(content);
			}
			return string.Format("<span class='text'>{0}</span>", content);
		}

		//datetime
        public static string DataTime(string content, bool htmlEncode = true)
        {
            // Unlike the cell helpers, there is no special case for empty content. The second div
            // is an empty fixed-size box.
            return string.Format(@"<div class='title'>Date and Time: {0}</div><div class='text' style='width:110px;height:35px;'></div>", htmlEncode ? HttpUtility.HtmlEncode(content) : content);
        }

        //content
        public static string RouteRowCellBold(string content, bool htmlEncode = true)
		{
			// Same empty and encoding rules as RouteRowCell; only the bold cell class differs.
			if (string.IsNullOrEmpty(content))
			{
				content = "&nbsp";
			}
			else if (htmlEncode)
			{
				content = HttpUtility.HtmlEncode(content);
			}
			return string.Format("<span class='textbold'>{0}</span>", content);
		}

		/// <summary>
		/// Footer cells have no flag to turn encoding off, so every footer value is encoded.
		/// </summary>
		public static string RouteFooterCell(string content)
		{
			if (string.IsNullOrEmpty(content))
			{
				// Null becomes an empty string, so a footer cell with no value renders empty
				// rather than holding a non-breaking space like the row cells.
				content = "";
			}
			else
			{
				content = HttpUtility.HtmlEncode(content);
			}
			return string.Format("<span class='foot'>{0}</span>", content);
		}

		/// <summary>
		/// Same rules as RouteFooterCell, but with the bold footer class.
		/// </summary>
		public static string RouteFooterCellBold(string content)
		{
			if (string.IsNullOrEmpty(content))
			{
				content = "";
			}
			else
			{
				content = HttpUtility.HtmlEncode(content);
			}
			return string.Format("<span class='footbold'>{0}</span>", content);
		}
		#endregion
	}
}
