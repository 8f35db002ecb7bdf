/*
 * Pairs a product with its version as a data contract. The System.Version is wrapped in
 * VersionSerializable so that it can be serialized.
 */
using System;
using System.Runtime.Serialization;

namespace PRITEDEX.Freedom.Domain
{
	[DataContract]
	public class ProductVersion
	{  
        private Product _product;

		[DataMember]
        public Product Product
        {
            get { return _product; }
            set { _product = value; }
        }

        private VersionSerializable _version;

		[DataMember]
        public VersionSerializable Version
        {
            get { return _version; }
            set { _version = value; }
        }

		public ProductVersion(Product product, Version version)
		{
			_product = product;
			_version = new VersionSerializable(version);
		}   		
  }  
}
