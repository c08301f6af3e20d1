-- Kunden mit Umsatz über 1000 €
select c.id, c.name, sum(o.total) as umsatz from customers c left join orders o on o.customer_id = c.id and o.status <> 'X'
where c.name like 'O''Brien%' and o.created between '2024-01-01' and '2024-12-31' group by c.id, c.name having sum(o.total)>1000;
/* open orders */ update orders set status = 'late' where id in (select id from open_orders where days > 30);
