namespace PRITEDEX.Freedom.Desktop.UI
{
    /// <summary>
    /// <para>Represents the dialog that allows the user to select a route and flight logs to export</para>
    /// <para>to a GPX document.</para>
    /// </summary>
    public partial class GpxOptionsForm : Garvelin.Desktop.Controls.GarvelinTitledForm
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GpxOptionsForm"/> class.
        /// </summary>
        public GpxOptionsForm()
        {
            // Builds the layout only. This class adds no items to the lists and attaches no
            // handlers to the Save or Cancel buttons.
            InitializeComponent();
        }

        #region Protected Classes

        /// <summary>
        /// <para>Represents a class that encapsulates a <see cref="Garvelin.Components.Common.Route"/>. This class</para>
        /// <para>will appear in the component's <see cref="System.Windows.Forms.CheckedListBox"/> control.</para>
        /// </summary>
        protected class RouteEncapsulator
        {
            /// <summary>
            /// <para>Represents the encapsulated <see cref="Garvelin.Components.Common.Route"/>.</para>
            /// </summary>
            public readonly Garvelin.Components.Common.Route Route;

            /// <summary>
            /// <para>Initializes a new instance of the <see cref="RouteEncapsulator"/> class.</para>
            /// </summary>
            /// <param name="route">The route that is encapsulated by this class.</param>
            public RouteEncapsulator(Garvelin.Components.Common.Route route)
            {
                // The route is kept as given, so an item checked in the list can be cast back to
                // this type to recover it.
                Route = route;
            }

            /// <summary>
            /// <para>Returns the <see cref="Garvelin.Components.Common.Route.Name"/> of the encapsulated</para>
            /// <para><see cref="Garvelin.Components.Common.Route"/>.</para>
            /// </summary>
            /// <returns>A <see cref="string"/> that represents the current encapsulated object.</returns>
            public override string ToString()
            {
                // The list has no DisplayMember, so it shows items through ToString; this name is
                // the text the user sees for the route.
                return Route.Name;
            }
        }

        /// <summary>
        /// <para>Represents a class that encapsulates a <see cref="PRITEDEX.Freedom.Domain.FlightLog"/>. This</para>
        /// <para>class will appear in the component's <see cref="System.Windows.Forms.CheckedListBox"/> control.</para>
        /// </summary>
        protected class FlightLogEncapsulator
        {
            /// <summary>
            /// <para>Represents the encapsulated <see cref="PRITEDEX.Freedom.Domain.FlightLog"/>.</para>
            /// </summary>
            public readonly PRITEDEX.Freedom.Domain.FlightLog FlightLog;

            /// <summary>
            /// <para>Initializes a new instance of the <see cref="FlightLogEncapsulator"/> class.</para>
            /// </summary>
            /// <param name="flightLog">The flight log that is encapsulated by this class.</param>
            public FlightLogEncapsulator(PRITEDEX.Freedom.Domain.FlightLog flightLog)
            {
                FlightLog = flightLog;
            }

            /// <summary>
            /// <para>Returns the name of the encapsulated <see cref="PRITEDEX.Freedom.Domain.FlightLog"/>.</para>
            /// </summary>
            /// <returns>A <see cref="string"/> that represents the current encapsulated object.</returns>
            public override string ToString()
            {
                // The list shows this name through ToString, so two flight logs with equal names
                // look identical in the list.
                return FlightLog.Name;
            }
        }

        /// <summary>
        /// <para>Uses the specified <paramref name="text"/> as a description in the component.</para>
        /// </summary>
        /// <param name="text">
        /// <para>The <see cref="string"/> containing the description text.</para>
        /// </param>
        protected void SetDescriptionText(string text)
        {
            // The label is AutoSize, so long text widens it rather than wrapping it inside the
            // 31-pixel description panel.
            _lblDescription.Text = text;
        }

        #endregion
    }
}
