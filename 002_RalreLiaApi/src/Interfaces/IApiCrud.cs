/*
 * Contract for synchronous and asynchronous create, fetch by id and update. TNewItem is
 * contravariant, so an implementation for a base new-item type can be used where a derived one is
 * expected.
 */
using System.Threading.Tasks;

namespace RalreLia.Api.Interfaces
{
    public interface IApiCrud<TItemDetails, in TNewItem>
    {
        TItemDetails Create(
            TNewItem item);

        Task<TItemDetails> CreateAsync(
            TNewItem item);

        TItemDetails GetById(
            int id);

        Task<TItemDetails> GetByIdAsync(
            int id);

        TItemDetails Update(
            TItemDetails item,
            bool matchOnName = false);

        Task<TItemDetails> UpdateAsync(
            TItemDetails item,
            bool matchOnName = false);
    }
}
