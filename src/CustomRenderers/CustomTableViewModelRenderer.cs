/*
 * Keeps the table view as a CustomTableView, or null for a plain TableView; otherwise it behaves
 * as the base model renderer.
 */
using Android.Content;
using Android.Widget;
using FWmobile.Controls;
using FWmobile.Helper;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Text;
using Color = Xamarin.Forms.Color;

namespace FWmobile.Droid.CustomRenderers
{
    public class CustomTableViewModelRenderer : TableViewModelRenderer
    {

        private readonly CustomTableView _tableView;

        public CustomTableViewModelRenderer(Context context, Android.Widget.ListView listView, TableView view) : base(context, listView, view)
        {
            // The as cast yields null instead of throwing for other TableViews.
            _tableView = view as CustomTableView;
        }
    }

}
