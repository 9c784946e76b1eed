/*
 * Declares ITransactionGroup, an interface with no members.
 */
namespace ZenvatroPlugin.Application.API.Abstract.DB;

public interface ITransactionGroup
{
}
