using System.Net.Http.Headers;

using QRModels.Infrastructure;

namespace ObvoRio.Services
{
    public class ItemsService
    {
    }
}
