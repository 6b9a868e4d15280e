The product is a $ProductName$ ($Upper(ProductName)$).
