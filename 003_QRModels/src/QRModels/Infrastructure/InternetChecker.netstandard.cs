/*
 * Tracks whether the network is reachable by pinging a fixed list of hosts on a timer and caching
 * the result. Start begins the schedule. IsConnected only reads the cached status, which starts as
 * true, and OnConnectedStatusChanged fires only when a tick's result differs from it.
 * CheckConnectivityAsync pings directly without touching that cache, and AlternatePing checks with
 * the session service instead of a host.
 */
using ObvoRio.ViewModels;
using ObvoRio.Infrastructure;
using ObvoRio.Services;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Net.NetworkInformation;
using QRModels.ViewModels;
using Utilities;

namespace QRModels.Infrastructure
{
  public class InternetChecker : IConnectivity
  {
    Timer _timer;
    /// <summary>
    /// Keeps a tick from starting while another tick's ping is still running.
    /// </summary>
    volatile bool pinging = false;
    volatile bool status = true;

    IList<string> pingHosts = new List<string> { "8.8.8.8", "8.8.4.4", "1.1.1.1" };

    object lockObj = new object();

    int pingCount;

    IServiceProvider sp = null;

    public event Action<bool> OnConnectedStatusChanged;

    public InternetChecker(IServiceProvider sp)
    {
      this.sp = sp;
    }
    public void Start()
    {
      // The first tick comes after 30 seconds, then one every three minutes.
      _timer = new Timer(async (state) =>
      {
        if (!pinging)
        {
          pinging = true;
          try
          {
            // Rotates through the hosts: with three hosts, ticks 0, 1, 2 and 3 ping index 0, 1, 2
            // and 0.
            var s = await PingNetwork(pingHosts[pingCount++ % pingHosts.Count]);
            if (s != status)
            {
              status = s;
              OnConnectedStatusChanged?.Invoke(status);
            }
          }
          finally
          {
            pinging = false;
          }
        }
      }, null, 30 * 1000, 3 * 60 * 1000);
    }

    public async Task<bool> PingNetwork(string hostNameOrAddress = null)
    {
      if (string.IsNullOrEmpty(hostNameOrAddress))
        hostNameOrAddress = pingHosts[0];

      using Ping pingSender = new Ping();

      string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
      byte[] buffer = Encoding.ASCII.GetBytes(data);
      // Milliseconds; a reply slower than this is not a success, and any exception below also
      // yields false.
      int timeout = 120;

      try
      {
        PingReply reply = pingSender.Send(hostNameOrAddress, timeout, buffer);
        return reply.Status == IPStatus.Success;
      }
      catch (PingException)
      {
        return false;
      }
      catch (Exception)
      {
        return false;
      }
      finally
      {
        pinging = false;
      }
    }

    public async Task<bool> AlternatePing()
    {
      bool ret = true;
      try
      {
        // Without an authenticated session and a licence key nothing is checked and the result
        // stays true; false means only that PingValidate threw.
        if (SessionManager.Instance.IsAuthenticated && !string.IsNullOrEmpty(SessionManager.Instance.LicenceKey))
        {
          ISessionService sessionService = sp.GetService(typeof(ISessionService)) as ISessionService;
          await sessionService.PingValidate();
        }
      }
      catch (Exception)
      {
        ret = false;
      }

      return ret;
    }

    public bool IsConnected()
    {
      return status;
    }

    public async Task<bool> CheckConnectivityAsync()
    {
      return await this.PingNetwork();
    }
  }
}
