/*
 * Holds a product's id and name as a data contract. Both values are serialized and can be set
 * after construction.
 */
using System;

namespace PRITEDEX.Freedom.Domain
{
    [System.Runtime.Serialization.DataContractAttribute]
    public class Product : IProduct
    {
        private Int32 _id;
        private String _name;

        public Product(Int32 id, String name)
        {
            _id = id;
            _name = name;
        }

        [System.Runtime.Serialization.DataMemberAttribute]
        public Int32 Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [System.Runtime.Serialization.DataMemberAttribute]
        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }
    }
}
