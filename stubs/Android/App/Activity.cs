// Stand-in of Android.App.Activity: the host (launcher, tests) creates the activity and runs its launch with
// PerformCreate, as Android's ActivityThread does (onCreate, onStart, onResume); OnBackPressed is the back key.
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Activity : Context
    {
        public Window Window { get; } = new Window();

        public bool IsFinishing { get; private set; }

        /// <summary>What the host calls to launch the activity: OnCreate, then OnStart and OnResume.</summary>
        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
            OnStart();
            OnResume();
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        public virtual void OnBackPressed() => Finish();

        /// <summary>Closes the activity: the main loop of the app ends.</summary>
        public virtual void Finish()
        {
            IsFinishing = true;
            Looper.MainLooper?.Quit();
        }
    }
}
