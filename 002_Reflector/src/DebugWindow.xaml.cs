/*
 * Shows a live table of per-client cache statistics. Once the window is loaded, a one-second timer
 * repeatedly fetches the status list from MainWindow.PreCacheStatus, maps each entry to a
 * PreCacheClient and replaces the grid's item source.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Threading;
using ZaltefenWPFObjects;
using Zaltefen;

namespace Reflector
{
    /// <summary>
    /// Interaction logic for DebugWindow.xaml
    /// </summary>
    public partial class DebugWindow : Window
    {
        #region Fields
        private DispatcherTimer timer;
        #endregion
        
        #region Constructor
        public DebugWindow()
        {
            InitializeComponent();
        }
        #endregion

        #region Private Methods
        private PreCacheClient DictionaryToClient(Dictionary<string, int> dictionary)
        {
            // All seven keys must be present; a missing key throws KeyNotFoundException from the
            // indexer, which stops the whole conversion for that tick.
            return new PreCacheClient
            {
                ClientId = dictionary["id"],
                InboundCount = dictionary["inboundCount"],
                InboundSize = dictionary["inboundSize"],
                PreCacheCount = dictionary["preCacheCount"],
                PreCacheSize = dictionary["preCacheSize"],
                DiskCacheCount = dictionary["diskCacheCount"],
                DiskCacheSize = dictionary["diskCacheSize"],
            };
        }

        private void LoadData()
        {
            List<Dictionary<string, int>> preCacheStatus = MainWindow.PreCacheStatus();
            List<PreCacheClient> preCacheClients = preCacheStatus.ConvertAll(DictionaryToClient);

            // A new list is assigned on every tick rather than updated in place, so the grid
            // rebuilds its rows each second.
            this.dataGrid.ItemsSource = preCacheClients;
        }

        private void TimerTick(object sender, EventArgs e)
        {
            LoadData();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The first refresh happens only at the first tick, one second after loading, so the
            // grid stays empty until then.
            timer = new DispatcherTimer();
            timer.Tick += TimerTick;
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Start();
            // A running timer would keep polling and keep the closed window alive.
            Closed += (s, args) => timer.Stop();
        }
        #endregion Private Methods
    }
}
