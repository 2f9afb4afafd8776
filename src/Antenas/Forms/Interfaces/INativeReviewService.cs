/*
 * Contract for requesting a platform store review, optionally in test mode.
 */
using System.Threading.Tasks;

namespace Antenas.Forms.Interfaces
{
    public interface INativeReviewService
    {
        Task RequestReview(bool testMode);
    }
}
