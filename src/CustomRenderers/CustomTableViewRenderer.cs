/*
 * Registered for every TableView, so each table's rows come from a CustomTableViewModelRenderer.
 * OnElementChanged adds nothing beyond the base call.
 */
using Android.Content;
using Android.Widget;
using FWmobile.Controls;
using FWmobile.Helper;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;

[assembly: Xamarin.Forms.ExportRenderer(typeof(TableView), typeof(FWmobile.Droid.CustomRenderers.CustomTableViewRenderer))]

namespace FWmobile.Droid.CustomRenderers
{
    public class CustomTableViewRenderer : TableViewRenderer
    {

        public CustomTableViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TableView> e)
        {
	        base.OnElementChanged(e);
        }

        protected override TableViewModelRenderer GetModelRenderer(Android.Widget.ListView listView, TableView view)
        {
	        // The base renderer calls this to get the row model for the list view that displays
	        // the table.
	        return new CustomTableViewModelRenderer(Context, listView, view);
        }
    }
}
