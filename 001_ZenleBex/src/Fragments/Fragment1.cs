/*
 * A fragment whose two overrides only pass each call on to the base class, so it adds no behaviour
 * or view of its own.
 */
using Android.App;
using Android.OS;
using Android.Views;

namespace ZenleBex.Fragments
{
    public class Fragment1 : Fragment	
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
           
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }
    }
}
