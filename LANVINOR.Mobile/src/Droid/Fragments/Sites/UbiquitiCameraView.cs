/*
 * Shows a camera image that is downloaded again from a URL every 500 ms and drawn into an
 * ImageView. OnCreateView fetches the first image on a background task and starts the timer once
 * that finishes; each tick stops the timer, calls UpdateImage and rearms it unless ShouldShutdown
 * is set. UpdateImage alternates between two Bitmap fields, showing the newly decoded one and
 * recycling the other on the UI thread. OnPause and OnStop both stop polling, clear the view and
 * recycle both bitmaps.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using System.Net;
using Android.Graphics.Drawables;
using Android.Support.V7.Widget.Helper;
using Android.Support.V4.Widget;
using System.Threading.Tasks;
using System.Timers;

namespace LANVINOR.Mobile.Droid.Fragments.Sites
{
    public class UbiquitiCameraView : Android.Support.V4.App.Fragment
    {
        private string m_URL;
        /// <summary>
        /// Elapsed runs on the thread pool; TimerTick stops the timer for the length of each
        /// download so ticks do not overlap.
        /// </summary>
        public Timer imageUpdateTimer;
        /// <summary>
        /// Set by OnPause and OnStop; once true, neither the first-fetch continuation nor TimerTick
        /// starts the timer again.
        /// </summary>
        public bool ShouldShutdown; 
        private Bitmap m_firstImage;
        private Bitmap m_secondImage;
        /// <summary>
        /// Chooses which bitmap field the next download fills; UpdateImage flips it before
        /// decoding.
        /// </summary>
        private bool m_useFirstImage;
         private ImageView m_imageView;
        private View m_view;
        public  UbiquitiCameraView(string URL)
        {
            m_URL = URL;
        }
        public override void OnStop()
        {
            base.OnStop();
            if(imageUpdateTimer != null)
            {
                imageUpdateTimer.Stop();
            }
            ShouldShutdown = true;
            // The bitmap is detached from the ImageView before Recycle so the view does not draw a
            // recycled bitmap.
            m_imageView.SetImageBitmap(null);
            if(m_firstImage != null)
            {
                m_firstImage.Recycle();
            }
            if(m_secondImage != null)
            {
                m_secondImage.Recycle();
            }
        }
        public override void OnPause()
        {
            base.OnPause();
            if (imageUpdateTimer != null)
            {
                imageUpdateTimer.Stop();
            }
            ShouldShutdown = true;
            m_imageView.SetImageBitmap(null);
            if (m_firstImage != null)
            {
                m_firstImage.Recycle();
            }
            if (m_secondImage != null)
            {
                m_secondImage.Recycle();
            }
        }
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
          
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            m_view = inflater.Inflate(Resource.Layout.ubiquiti_camera_view, container, false);
            m_imageView = m_view.FindViewById<ImageView>(Resource.Id.imageView1);
            m_useFirstImage = true;
            // Created stopped with a 500 ms interval; it is started only after the first image.
            imageUpdateTimer = new Timer();
            imageUpdateTimer.Interval = 500;
            imageUpdateTimer.Elapsed += TimerTick;

            // The first image is fetched at once instead of waiting for the first tick; the timer
            // starts only after it, so a tick never runs UpdateImage alongside it.
            Task.Factory.StartNew(() =>
            {
                
                UpdateImage();
                Activity.RunOnUiThread(() =>
                {
                    m_view.FindViewById<LinearLayout>(Resource.Id.operationProgress).Visibility =
                        ViewStates.Gone;
                    m_view.FindViewById<ProgressBar>(Resource.Id.progressBar1).Visibility =
                        ViewStates.Gone;
                });

            })
            .ContinueWith((task) =>
            {
                if (!ShouldShutdown)
                {
                    imageUpdateTimer.Start();
                }
            });
            return m_view;
        }
        /// <summary>
        /// Downloads synchronously with WebClient, so it must run off the UI thread; a failed
        /// download throws to the caller, and TimerTick logs it.
        /// </summary>
        private void UpdateImage()
        {
            WebClient webClient = new WebClient();
            var data = webClient.DownloadData(m_URL);

            // Target width is the longer screen side, so a frame fills either orientation.
            // Example: a 1080x1920 screen gives 1920, and a 640x480 frame becomes 1920x1440 since
            // 1920 / (640 / 480 = 1.333) = 1440. Frames at least that wide are shown unscaled.
            float newWidth = Resources.DisplayMetrics.WidthPixels > Resources.DisplayMetrics.HeightPixels ? Resources.DisplayMetrics.WidthPixels : Resources.DisplayMetrics.HeightPixels;

            if (m_useFirstImage)
            {
                Console.WriteLine("Using First Image");
                m_useFirstImage = false;
                m_firstImage = BitmapFactory.DecodeByteArray(data, 0, data.Length);
                Activity.RunOnUiThread(() =>
                {
                    if (m_firstImage != null)
                    {

                        if (m_firstImage.Width < newWidth)
                        {
                            // calculate aspect ratio
                            int newHeight = (int)(newWidth / ((float)m_firstImage.Width / (float)m_firstImage.Height));

                            m_firstImage = Bitmap.CreateScaledBitmap(m_firstImage, (int)newWidth, newHeight, true);
                        }
                        m_imageView.SetImageBitmap(m_firstImage);
                    }
                    else
                    {
                        // DecodeByteArray yields null for undecodable data, so the Logo drawable
                        // is shown instead.
                        m_imageView.SetImageResource(Resource.Drawable.Logo);
                    }

                    // The other bitmap held the previous frame, so once the new one is set it can
                    // be recycled.
                    if (m_secondImage != null)
                    {
                        m_secondImage.Recycle();
                    }

                    
                });
                return;
            }

            Console.WriteLine("Using Second Image");
            m_useFirstImage = true;
            m_secondImage = BitmapFactory.DecodeByteArray(data, 0, data.Length);
            Activity.RunOnUiThread(() =>
            {
                if (m_secondImage != null)
                {
                    if (m_secondImage.Width < newWidth)
                    {
                        // calculate aspect ratio
                        int newHeight = (int)(newWidth / ((float)m_secondImage.Width / (float)m_secondImage.Height));

                        m_secondImage = Bitmap.CreateScaledBitmap(m_secondImage, (int)newWidth, newHeight, true);
                    }

                    m_imageView.SetImageBitmap(m_secondImage);
                }
                else
                {
                    m_imageView.SetImageResource(Resource.Drawable.Logo);
                }

                // Same swap as the first branch, with the roles of the two bitmaps reversed.
                if (m_firstImage != null)
                {
                    m_firstImage.Recycle();
                }

               
            });
        }
        private void TimerTick(object sender, ElapsedEventArgs e)
        {
             imageUpdateTimer.Stop();
            try
            {
                UpdateImage();
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                if (!ShouldShutdown)
                {
                    imageUpdateTimer.Start();
                }

                // A forced collection runs after every tick, whether or not the download
                // succeeded.
                GC.Collect();
            }
        }
    }
}
