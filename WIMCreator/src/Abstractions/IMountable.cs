using System.Threading;
using System.Threading.Tasks;

using WIMCreator.Models;

namespace WIMCreator.Abstractions
{
    /// <summary>
    /// Represents an interface for any class that provides the ability to mount and dismount a disk image.
    /// </summary>
    /// <typeparam name="TModel">The type of the model to mount/dismount.</typeparam>
    /// <seealso cref="IBrowsable"/>
    public interface IMountable<TModel> where TModel : BaseModel
    {
        /// <summary>
        /// Mounts the disk image asynchronously.
        /// </summary>
        /// <param name="model">The model to mount.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> that can be used by other objects or threads to be notified of cancellation.</param>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation and returns path to mounted disk.</returns>
        Task<string> MountAsync(TModel model, CancellationToken cancellationToken = default);

        /// <summary>
        /// Dismounts the disk image asynchronously.
        /// </summary>
        /// <param name="model">The model to dismount.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> that can be used by other objects or threads to be notified of cancellation.</param>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation and returns <see cref="ValueTask"/>.</returns>
        Task<ValueTask> DismountAsync(TModel model, CancellationToken cancellationToken = default);
    }
}
