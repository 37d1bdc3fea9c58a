using System.Threading;
using System.Threading.Tasks;

namespace WIMCreator.Abstractions
{
    /// <summary>
    /// Represents an interface for any class that provides the ability to browse a directory contents.
    /// </summary>
    /// <seealso cref="IMountable{TModel}"/>
    public interface IBrowsable
    {
        /// <summary>
        /// Gets a list of folder contents asynchronously.
        /// </summary>
        /// <param name="path">The path to the folder to browse.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> that can be used by other objects or threads to be notified of cancellation.</param>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation and returns the list of the folder contents.</returns>
        Task<string[]> BrowseAsync(string path, CancellationToken cancellationToken = default);
    }
}
