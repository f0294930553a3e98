/*
 * Generic compare, copy-into and clone operations for items of type T.
 */
namespace BoardPrg4.Biz {
    public interface IManage<T> {
        bool isEqualTo(T item);
        void copyTo(T item);
        T clone();
    }
}
