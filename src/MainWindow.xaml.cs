/*
 * Takes an IP address and a password, checks that the host answers a ping and exposes a config
 * folder at a fixed network share path, then passes that folder and the password to MD5Hash
 * helpers and writes the resulting bytes to a file path they derive from the share.
 * ValidateIPAddress must run before CheckPing and the path building, because it fills the ValidIP
 * field both of them read. Every outcome is reported through SetStatusBar, which pairs a message
 * with a background colour.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using MD5Hash;

namespace CM100Validator
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Assigned only as the out target of TryParse in ValidateIPAddress; it is null until the
        /// first successful parse.
        /// </summary>
        IPAddress ValidIP;

        private enum StatusBarStatus
        {
            Neutral,
            Error,
            Success
        }

        public MainWindow()
        {
            InitializeComponent();
        }

        private void ValidateButton_Click(object sender, RoutedEventArgs e)
        {
            String address = AddressBox.Text;
            // The password is checked first, so an empty password is reported even when the
            // address is also invalid.
            if (String.IsNullOrEmpty(PasswordBox.Password))
            {
                SetStatusBar(StatusBarStatus.Error, "Must enter your change password");
            }
            else if (ValidateIPAddress(address))
            {
                SetStatusBar(StatusBarStatus.Neutral, "Validating...");
                
                String networkPath = @"\\" + ValidIP.ToString() + @"\bbbfilesystem\opt\pyramid\cm100\config\UserConfigurable";

                if (!CheckPing())
                {
                    SetStatusBar(StatusBarStatus.Error, "Cannot ping CM100 over network");
                }
                else if (!Directory.Exists(networkPath))
                {
                    SetStatusBar(StatusBarStatus.Error, "Cannot find CM100 IG2 directory");
                }
                else
                {
                    Byte[] fileSum = MD5Hash.MD5Hash.CreateMd5ForFolder(networkPath, "", "");
                    Byte[] encryptedFileSum = MD5Hash.MD5Hash.CreateHash(fileSum, PasswordBox.Password);
                    String path = MD5Hash.MD5Hash.GetFileName(networkPath);
                    // A missing file is first written with an empty array; only the Boolean from
                    // the second write decides which status is shown.
                    if (!File.Exists(path)) 
                    { 
                        MD5Hash.MD5Hash.ByteArrayToFile(path, new Byte[0]);
                    }
                    Boolean created = MD5Hash.MD5Hash.ByteArrayToFile(path, encryptedFileSum);
                    if (created)
                    {
                        SetStatusBar(StatusBarStatus.Success, "Hashed checksum created");
                    }
                    else
                    {
                        SetStatusBar(StatusBarStatus.Error, "Failed to create checksum");
                    }
                }
            }
            else
            {
                SetStatusBar(StatusBarStatus.Error, "Invalid IP address given");
            }
        }
        private void SetStatusBar(StatusBarStatus status, String text)
        {
            Status.Text = text;
            switch (status)
            {
                case StatusBarStatus.Neutral:
                    StatusBar.Background = Brushes.WhiteSmoke;
                    break;
                case StatusBarStatus.Error:
                    StatusBar.Background = Brushes.Tomato;
                    break;
                case StatusBarStatus.Success:
                    StatusBar.Background = Brushes.LawnGreen;
                    break;
            }
        }
        private Boolean CheckPing()
        {
            // Stays false when Send throws PingException, so that case reads as a failed ping.
            // Other exception types propagate out of the click handler, and the finally block
            // disposes the Ping either way.
            Boolean isValid = false;
            Ping pinger = new Ping();
            try
            {
                PingReply reply = pinger.Send(ValidIP);
                isValid = (reply.Status == IPStatus.Success);
            }
            catch (PingException) { }
            finally
            {
                pinger.Dispose();
            }
            return isValid;
        }
        private Boolean ValidateIPAddress(String address)
        {
            // With empty text, TryParse is skipped and ValidIP keeps its old value. A failed parse
            // sets ValidIP to null.
            return (!String.IsNullOrEmpty(address) && IPAddress.TryParse(address, out ValidIP));
        }
    }
}
