/*
 * Folder whose XEB record also keeps a path. The path constructor passes RPK.Z(path) as the title
 * and stores the path with every leading '/' removed, so "/a/b" is saved as "a/b".
 */
namespace A {
    internal abstract class MediaFolder<I> : BaseFolder<I> where I : XEB, new() {
        public MediaFolder(I record) : base(record) {
        }

        public MediaFolder(string path, EYH category) : base(RPK.Z(path), category) {
            char[] trimChars = LIB.I(1);
            trimChars[0] = '/';
            ((XEB)this.BT).Path = path.TrimStart(trimChars);
        }

        public string LB {
            get {
                return ((XEB)this.BT).Path;
            }
        }
    }
}
