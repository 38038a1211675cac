/*
 * Declares the user ranking handler delegate, which receives a ranking and an error flag.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Context;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Api
{
    public delegate void UserRankingsResponseHandler(UserRanking userRanking, bool error);
}
