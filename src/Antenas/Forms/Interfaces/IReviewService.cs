/*
 * Contract with a single method that asks the user for a review.
 */
using System.Threading.Tasks;

namespace Antenas.Forms.Interfaces
{
    public interface IReviewService
    {
        Task AskForReview();
    }
}
